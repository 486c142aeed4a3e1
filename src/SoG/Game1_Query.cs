/*
 * Turns the answer a player picks in a dialogue query into game effects by matching the command
 * string against one long if/else-if chain inside the partial Game1 class. Most branches end or
 * advance xDialogueSystem, open a follow-up world dialogue by key, or hand a numbered instruction
 * to a bagman. Purchase-style answers compare gold with a price, subtract it and play the
 * "Buy_item" cue. Networked outcomes share one pattern: a local or server game runs the trigger
 * itself, a client forwards the flag to the server, and a server broadcasts some results as raw
 * byte messages. Plain command tests come first, then blocks keyed on the current zone, then a
 * roguelike block, so the order of the tests decides which handler wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Direct3D = Microsoft.Xna.Framework.Graphics;
using SoG.Modding;
using Steamworks;
using SoG.Encryption;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Handles one answer string, and the first matching test in the chain wins. Nothing runs
        /// after the chain, so each return is only an early exit and a branch without one behaves
        /// the same. Tests that use Contains accept any command holding that text, so a new command
        /// name must not contain a substring tested earlier. Once one of the zone tests further
        /// down matches the current level, every later branch is skipped for that call, even when
        /// the command matched nothing inside that zone block. The skipped branches include the
        /// roguelike block, MorganPassword and the final else that ends the dialogue.
        /// </summary>
        public void _Dialogue_AnswerQuery(String sCommand)
        {
            // Skip mode is turned off before the dialogue is advanced. The PineOfficeKey answers
            // further down use the same order.
            if (sCommand == "ContinueDialogue")
            {
                this.xDialogueSystem.bInSkipMode = false;
                this.xDialogueSystem.ProgressDialogue();
                return;
            }
            else if (sCommand == "EndDialogue")
            {
                // EndDialogue closes the current conversation with no other side effect in this
                // branch.
                this.xDialogueSystem.EndDialogue();
                return;
            }
            else if (sCommand == "SkipQuest")
            {
                // The quest to skip is read from the GUI state that was stored when the prompt
                // opened. It is reset to None right after, so a later SkipQuest answer cannot act
                // on the same id again.
                CAS.LocalPlayer.xJournalInfo.xQuestLog.SkipQuest(CAS.LocalPlayer.xGUIStuff.enQuestToSkip, true);
                CAS.LocalPlayer.xGUIStuff.enQuestToSkip = Quests.QuestCodex.QuestID.None;
                return;
            }
            else if (sCommand == "BuyIceCream")
            {
                // The dialogue is closed first and then the bagman in slot 0 of dbyxBagmen takes
                // over. BuyIceCream sends it instruction 3, and NoBuyIceCream below sends
                // instruction 4.
                this.xDialogueSystem.EndDialogue();
                this.xEntityMaster.dbyxBagmen[0].OnInstruction(3);
                return;
            }
            else if (sCommand == "NoBuyIceCream")
            {
                this.xDialogueSystem.EndDialogue();
                this.xEntityMaster.dbyxBagmen[0].OnInstruction(4);
                return;
            }
            else if (sCommand == "UseFertilizer")
            {
                // The trigger fires only when the current level has a named entity "sproutF". The
                // flag id is looked up under the same name through FlagResolvers.String2UShort and
                // cast to FlagID. The dialogue ends whether or not the entity exists.
                if (xLevelMaster.dsxNamedEntities.ContainsKey("sproutF"))
                {
                    Program.game._Trigger_HandleTriggerEvent( (FlagCodex.FlagID)FlagResolvers.String2UShort["sproutF"] );
                }
                this.xDialogueSystem.EndDialogue();
                return;
            }
            else if (sCommand == "GiveKobeBone")
            {
                // One bone is removed before the event is raised. A local or server game handles
                // the Kobe tag event itself, while a client sends the flag to the server with
                // argument 0. This branch leaves the dialogue open.
                this.xLocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes._Misc_GhostShip_Bone, 1 );
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_GotKobesTag);
                }
                else
                {
                    this._Trigger_SendFlagToServer(FlagCodex.FlagID._Event_GotKobesTag, 0);
                }
                return;
            }
            else if (sCommand == "LeaveForGhostShip")
            {
                // The ghost ship arrival flag is resolved by name and triggered with argument 2
                // before the dialogue closes.
                Program.game._Trigger_HandleTriggerEvent((FlagCodex.FlagID)FlagResolvers.String2UShort["GhostShipArrival"], 2 );
                this.xDialogueSystem.EndDialogue();
                return;
            }
            else if (sCommand == "TannieCourseWarp")
            {
                // Instruction 5 carries the local player's server-side player number, so the
                // bagman receives which player warps. A client sends the same instruction through
                // SendNetworkInstruction instead of running OnInstruction locally.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.xEntityMaster.dbyxBagmen[0].OnInstruction(5, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                }
                else
                {
                    this.xEntityMaster.dbyxBagmen[0].SendNetworkInstruction(5, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                }
                this.xDialogueSystem.EndDialogue();
                return;
            }
            else if (sCommand == "TakeLibraryBook")
            {
                // The item-get display for the book is created with the values 60 and 0 before the
                // book is actually picked up into the local player's inventory.
                _Item_CreateItemGetWatcher(xLocalPlayer, ItemCodex.ItemTypes._KeyItem_DrBorisBook, 60, 0, true);
                _Item_PickUp(ItemCodex.ItemTypes._KeyItem_DrBorisBook, CAS.LocalPlayer, 1);

                // The taken book is then hidden. The interaction trigger named "borisbok" gets a
                // 1x1 collider at the origin, and the "borisbok2" static sprite is made fully
                // transparent. Both names are read straight from dsxNamedEntities, so this answer
                // expects both to exist in the current level.
                DialogueInteractionTrigger trigger = xLevelMaster.dsxNamedEntities["borisbok"] as DialogueInteractionTrigger;
                trigger.colInteractCollider = new BoxCollider(0, 0, 1, 1);
                (xLevelMaster.dsxNamedEntities["borisbok2"] as StaticEnvironment).xRenderComponent.fAlpha = 0.0f;

                // Every scene trigger that is an examine-icon trigger with the hitbox debug id
                // "Borisbok" has its hitbox replaced by the same 1x1 box at the origin.
                foreach (ITrigger genericTrigger in Program.game.xLevelMaster.lxSceneTriggers)
                {
                    if (genericTrigger is ShowExamineIconTrigger)
                    {
                        if ((genericTrigger as ShowExamineIconTrigger).colHitbox.sDebugID == "Borisbok")
                        {
                            (genericTrigger as ShowExamineIconTrigger).colHitbox = new BoxCollider(0, 0, 1, 1);
                        }
                    }
                }

                // This branch has no return, but nothing follows the chain, so closing the
                // dialogue is the last step.
                this.xDialogueSystem.EndDialogue();
            }
            else if (sCommand == "StartQuamerelGame")
            {
                // StartQuamerelGame raises its main-story flag and closes the dialogue. The two
                // hearing answers below instead chain straight into another world dialogue, so the
                // conversation goes on.
                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_StartQuamerelGame);
                xDialogueSystem.EndDialogue();
            }
            else if (sCommand == "PlayerCanHearSounds")
            {
                // The empty trailing argument and false are passed the same way to every
                // _Dialogue_EnterWorldDialogue call in this method.
                _Dialogue_EnterWorldDialogue("Quamerel_FirstPlay01", false, "");
            }
            else if (sCommand == "PlayerIsDeaf")
            {
                _Dialogue_EnterWorldDialogue("Quamerel_IsDeaf01", false, "");
            }
            else if (sCommand == "PlayerIsSeriouslyDeaf")
            {
                // The seriously-deaf answer raises the harvested-all-seed-dust event flag rather
                // than opening another line, then closes the dialogue.
                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_HarvestedAllSeedDust);
                xDialogueSystem.EndDialogue();
            }
            else if (sCommand == "HarvestFromPot")
            {
                // Only the first plant found with bAwaitingReply is harvested. The loop breaks
                // there, so any other plant that is also waiting keeps its flag set.
                Housing_HarvestablePlant awaitingPlant = null;
                foreach (DynamicEnvironment candidate in this.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (candidate is Housing_HarvestablePlant)
                    {
                        Housing_HarvestablePlant plant = candidate as Housing_HarvestablePlant;
                        if (plant.bAwaitingReply)
                        {
                            awaitingPlant = plant;
                            break;
                        }
                    }
                }

                // The reply flag is cleared before HarvestOrPlant runs, and the dialogue is then
                // closed with EndDialogueFinal.
                awaitingPlant.bAwaitingReply = false;
                awaitingPlant.HarvestOrPlant();
                xDialogueSystem.EndDialogueFinal();
                return;
            }
            else if (sCommand == "NoHarvestFromPot")
            {
                // Declining clears bAwaitingReply on every waiting plant, not just the first, and
                // then closes the dialogue.
                foreach (DynamicEnvironment candidate in this.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (candidate is Housing_HarvestablePlant)
                    {
                        Housing_HarvestablePlant plant = candidate as Housing_HarvestablePlant;
                        if (plant.bAwaitingReply)
                        {
                            plant.bAwaitingReply = false;
                        }
                    }
                }
                xDialogueSystem.EndDialogueFinal();
                return;
            }
            else if (sCommand == "FannyLikeSign")
            {
                // Each Fanny sign answer opens a follow-up world dialogue. Only the dislike answer
                // looks at the network role, and a client gets its own "_Client" variant of that
                // line.
                _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignLike", false, "");
                return;
            }
            else if (sCommand == "FannyDislikeSign")
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignDislike", false, "");
                }
                else
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignDislike_Client", false, "");
                }
                return;
            }
            else if (sCommand == "FannyDontChangeSign")
            {
                // Both cancel answers, this one and FannyChangeSign_Nevermind, open the same
                // cancelled line.
                _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Cancelled", false, "");
                return;
            }
            else if (sCommand == "FannyChangeSign")
            {
                // The stored "fanSign" value picks the line describing the current sign: 0 is
                // heart, 1 sun, 2 flower and 3 skull. A stored value outside these four matches no
                // branch, so no line opens and the chain ends without closing the current
                // dialogue.
                if (xGameSessionData.dsfArbitraryPersistentValues["fanSign"] == 0.0f)
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Heart", false, "");
                    return;
                }
                else if (xGameSessionData.dsfArbitraryPersistentValues["fanSign"] == 1.0f)
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Sun", false, "");
                    return;
                }
                else if (xGameSessionData.dsfArbitraryPersistentValues["fanSign"] == 2.0f)
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Flower", false, "");
                    return;
                }
                else if (xGameSessionData.dsfArbitraryPersistentValues["fanSign"] == 3.0f)
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Skull", false, "");
                    return;
                }
            }
            else if (sCommand == "FannyChangeSign_Nevermind")
            {
                _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Cancelled", false, "");
                return;
            }
            else if (sCommand == "FannyChangeSign_Heart" ||
                sCommand == "FannyChangeSign_Sun" ||
                sCommand == "FannyChangeSign_Flower" ||
                sCommand == "FannyChangeSign_Skull")
            {
                // Each of the four choices opens the same decided line and stores its code in
                // "fanSign" using the mapping read above. For example, FannyChangeSign_Flower
                // stores 2.0f.
                if (sCommand == "FannyChangeSign_Heart")
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Decided", false, "");
                    xGameSessionData.dsfArbitraryPersistentValues["fanSign"] = 0.0f;
                }
                else if (sCommand == "FannyChangeSign_Sun")
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Decided", false, "");
                    xGameSessionData.dsfArbitraryPersistentValues["fanSign"] = 1.0f;
                }
                else if (sCommand == "FannyChangeSign_Flower")
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Decided", false, "");
                    xGameSessionData.dsfArbitraryPersistentValues["fanSign"] = 2.0f;
                }
                else if (sCommand == "FannyChangeSign_Skull")
                {
                    _Dialogue_EnterWorldDialogue("Fanny_PlayerFan_SignChange_Decided", false, "");
                    xGameSessionData.dsfArbitraryPersistentValues["fanSign"] = 3.0f;
                }
                // The "FannyMakingSign" string flag is added for every one of the four choices,
                // after the new value is stored.
                xGameSessionData.hsActiveStringFlags.Add("FannyMakingSign");

                // Only a server broadcasts the choice. It sends a targeted message with byte 18
                // followed by the sign code cast to a byte, so 3.0f goes out as 3. Local and
                // client games send nothing here.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage creator = _Network_CreateMessage(NetworkMessageType.TargetedSend, true);
                    creator.Write((byte)18);
                    creator.Write((byte)xGameSessionData.dsfArbitraryPersistentValues["fanSign"]);
                    _Network_SendMessage(creator, SequenceChannel.NPC_6);
                }
                return;
            }
            else if (sCommand == "KnowPennsBooks")
            {
                // These two answers only pick which Penn Wryte follow-up line to open.
                _Dialogue_EnterWorldDialogue("PennWryte_FinalInspiration02_ReadBooks", false, "");
                return;
            }
            else if (sCommand == "NoKnowPennsBooks")
            {
                _Dialogue_EnterWorldDialogue("PennWryte_FinalInspiration02_NotReadBooks", false, "");
                return;
            }
            else if (sCommand.Contains("PennBook_"))
            {
                // PennBook_Duty maps to 0 and PennBook_Love to 1. Any other command containing
                // "PennBook_" maps to 2. The value goes to bagman slot 0 as instruction 16 after
                // the dialogue ends.
                Byte which;
                if (sCommand == "PennBook_Duty")
                {
                    which = 0;
                }
                else if (sCommand == "PennBook_Love")
                {
                    which = 1;
                }
                else
                {
                    which = 2;
                }
                xDialogueSystem.EndDialogue();
                this.xEntityMaster.dbyxBagmen[0].OnInstruction(16, which);
            }

            //AM-specific - Loodsy Golden Egg
            else if (sCommand == "AMTradeLoodEgg")
            {
                // The whole inventory is scanned for a golden or treasure Lood egg with a positive
                // amount. If both are held, the egg found later in the dictionary's enumeration is
                // the one traded.
                ItemCodex.ItemTypes foundEgg = ItemCodex.ItemTypes.Null;
                foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> invItem in this.xLocalPlayer.xInventory.denxInventory)
                {
                    if (invItem.Key == ItemCodex.ItemTypes._Egg_GoldenLood || invItem.Key == ItemCodex.ItemTypes._Egg_TreasureLood)
                    {
                        if (invItem.Value.iAmount > 0)
                        {
                            foundEgg = invItem.Key;
                        }
                    }
                }
                if (foundEgg != ItemCodex.ItemTypes.Null)
                {
                    // One egg is removed. A life insurance level of exactly 2 shows the step 2 key
                    // item, and any other level shows step 3.
                    this.xLocalPlayer.xInventory.RemoveItem(foundEgg, 1);
                    if (CAS.LocalRogueLikeData.LifeInsuranceLevel == 2)
                    {
                        this._Item_CreateItemGetWatcher(this.xLocalPlayer, ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep2, 60, 0, true);
                    }
                    else
                    {
                        this._Item_CreateItemGetWatcher(this.xLocalPlayer, ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep3, 60, 0, true);
                    }
                    // The Loodsy step flag goes into the local roguelike flag set, then
                    // _NPC_CheckForQuests runs with that flag present. Without a matching egg none
                    // of this happens and the dialogue just ends.
                    CAS.LocalRogueLikeData.henActiveFlags.Add((FlagCodex.FlagID)FlagResolvers.String2UShort["InsuranceStepAchieved_Loodsy"]);
                    this._NPC_CheckForQuests();
                }
                this.xDialogueSystem.EndDialogue();
            }
            //AM-specific - life insurance
            else if (sCommand == "AMBuyInsurance")
            {
                // The price comes from a SpellVariable, and the player must hold at least that
                // much gold. The same level check as the egg trade picks the step 2 or step 3
                // display item.
                int cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaBank_CostForInsuranceUpgrade);
                if (this.xLocalPlayer.xInventory.GetMoney() >= cost)
                {
                    if(CAS.LocalRogueLikeData.LifeInsuranceLevel == 2)
                    {
                        this._Item_CreateItemGetWatcher(this.xLocalPlayer, ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep2, 60, 0, true);
                    }
                    else
                    {
                        this._Item_CreateItemGetWatcher(this.xLocalPlayer, ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep3, 60, 0, true);
                    }
                    // The step flag is added and quests are rechecked before the gold is
                    // subtracted and the dialogue closes. A player who cannot pay gets the
                    // banker's can't-afford line instead.
                    CAS.LocalRogueLikeData.henActiveFlags.Add((FlagCodex.FlagID)FlagResolvers.String2UShort["InsuranceStepAchieved"]);
                    this._NPC_CheckForQuests();
                    this.xLocalPlayer.xInventory.SubtractMoney(cost);
                    this.xDialogueSystem.EndDialogue();
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("Banker_RichieWantMoney01CantAfford", false, "");
                }
            }
            else if (sCommand == "AMTakeQuest")
            {
                // The quest on offer is the one saved for the query in the roguelike session.
                Quests.Quest newQuest = Quests.QuestCodex.GetQuestInstance(CAS.RogueLikeSession.enQuestSavedForQuery);

                //Score multiplier not high enough
                if (xGlobalData.WorldRelevantData.fScoreMultiplier < newQuest.fMinMultiplier)
                {
                    // If the world's score multiplier is below the quest's minimum, that minimum
                    // is stored in fMultiplayerOstron before the too-low prompt opens, and the
                    // quest is not taken.
                    xGameSessionData.xRogueLikeSession.fMultiplayerOstron = newQuest.fMinMultiplier;
                    this._Dialogue_EnterWorldDialogue("Prompt_QuestScoreMultiplierTooLow", false, "");
                    return;
                }

                //Completed already
                if (xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Contains(newQuest.enQuestID))
                {
                    // A quest already in the remote completed list is stored again as the query
                    // quest, and the completed prompt opens instead of accepting it.
                    xGameSessionData.xRogueLikeSession.enQuestSavedForQuery = newQuest.enQuestID;
                    this._Dialogue_EnterWorldDialogue("Prompt_QuestCompleted", false, "");
                    return;
                }

                // Accepting replaces the current quest rather than adding to it. The active quest
                // id is set and the journal's active list is cleared before quests are rechecked,
                // and the new quest is added at the end.
                xGlobalData.xLocalRoguelikeData.enActiveQuest = newQuest.enQuestID;
                this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                this._NPC_CheckForQuests();

                // A server announces the quest with bytes 253 and 80, the quest id as a UInt16 and
                // a trailing 1. AMRepeatQuest sends the same shape, while CancelQuest and
                // AMSkipQuest end with 2 and 3.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage creator = this._Network_CreateMessage();
                    creator.Write((Byte)253);
                    creator.Write((Byte)80);
                    creator.Write((UInt16)newQuest.enQuestID);
                    creator.Write((Byte)1);
                    this._Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                }

                // The accept popup is set up before the quest enters the journal's quest log.
                this.xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(newQuest, base.Content));
                this.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(newQuest);
            }
            else if (sCommand == "BuyArchie")
            {
                // The price grows with the number of Archie purchases already made on this
                // character, which is kept as a float under "archie" and cast to int here.
                int numArchies = (int)this.xLocalPlayer.dsfArbitraryPersistentCharacterValues["archie"];
                // Candidates are listed in a fixed order, and only items with no entry at all in
                // the inventory dictionary are added. Four of them need the MikiMetAkina flag and
                // three need MikiMetLum.
                List<ItemDescription> availableDolls = new List<ItemDescription>();
                if (CAS.Flags.Contains((FlagCodex.FlagID)FlagResolvers.String2UShort["MikiMetAkina"]))
                {
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_TaiMing_WornSoldierDoll))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription( ItemCodex.ItemTypes._Misc_TaiMing_WornSoldierDoll) );
                    }
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_Bonsai))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Furniture_Decoration_Bonsai));
                    }
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Facegear_NohMask))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Facegear_NohMask));
                    }
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._OneHanded_AncientFan))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._OneHanded_AncientFan));
                    }
                }
                if (CAS.Flags.Contains((FlagCodex.FlagID)FlagResolvers.String2UShort["MikiMetLum"]))
                {
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._TwoHanded_LumberAxe))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._TwoHanded_LumberAxe));
                    }
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_SakuraBonsai))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Furniture_Decoration_SakuraBonsai));
                    }
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_TaiMing_MikiPlushie))
                    {
                        availableDolls.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Misc_TaiMing_MikiPlushie));
                    }
                }

                // Worked example: after two earlier purchases the cost is 30000 + 2 * 20000 =
                // 70000. With no candidates left the branch does nothing and leaves the dialogue
                // open.
                int cost = 30000 + (numArchies * 20000);
                if (availableDolls.Count > 0)
                {
                    // The first candidate in list order is the one sold, so the Akina items go
                    // before the Lum items.
                    ItemCodex.ItemTypes doll = availableDolls[0].enType;
                    if (xLocalPlayer.xInventory.GetMoney() >= cost)
                    {
                        // On success the item is picked up and shown, the dialogue ends, gold is
                        // taken and the buy cue plays. The counter then rises by one, which adds
                        // 20000 to the next price.
                        this._Item_PickUp(doll, this.xLocalPlayer, true);
                        this._Item_CreateItemGetWatcher(this.xLocalPlayer, doll, 90, 0, true);
                        this.xDialogueSystem.EndDialogue();
                        this.xLocalPlayer.xInventory.SubtractMoney(cost);
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                        this.xLocalPlayer.dsfArbitraryPersistentCharacterValues["archie"] += 1;
                        return;
                    }
                    else
                    {
                        // Without enough gold, Archie speaks a localized "DialogueSnippets" line
                        // that is set as a custom dialogue line with a neutral expression.
                        String sQuery = "Shop_Archie_NotEnoughMoney";
                        String sDialogueLine = CAS.GetLibraryText("DialogueSnippets", sQuery);
                        CAS.TranslationExists("DialogueSnippets", sQuery);
                        this.xDialogueSystem.SetCustomLineDialogue(sDialogueLine, "Archie", "Neutral");
                    }
                }
            }
            else if (sCommand == "BuyTelepad")
            {
                // A client gets the client-only telepad line and returns before any price check.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    _Dialogue_EnterWorldDialogue("Teli_ClientBuy01", false, "");
                    return;
                }
                // On purchase the desert port town bagman is set to wait for teleport activation
                // and the HavingTelepad flag is added. Gold is subtracted next, and then the buy
                // cue and the can-afford line follow.
                if (xLocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_PortMonnaieTelepadPrice))
                {
                    Bagmen.DesertPortTownBagman dbm = this._EntityMaster_GetBagmanOfType<Bagmen.DesertPortTownBagman>();
                    dbm.bWaitForTeleportActivation = true;
                    CAS.Flags.Add((FlagCodex.FlagID)FlagResolvers.String2UShort["HavingTelepad"]);
                    xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_PortMonnaieTelepadPrice));
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                    _Dialogue_EnterWorldDialogue("Teli_Buy_CanAfford01", false, "");
                }
                else
                {
                    _Dialogue_EnterWorldDialogue("Teli_Buy_NotAfford01", false, "");
                }
            }
            else if (sCommand == "BuyFertilizer")
            {
                // Fertilizer is added and paid for, and then the bought-fertilizer story flag
                // fires. An item-get display is created with 120 and 0, and then the buy cue and
                // the bought line follow.
                if (xLocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_TripFertilizerPrice))
                {
                    xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_Fertilizer, 1);
                    xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_TripFertilizerPrice));
                    _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_BoughtFertilizer);
                    _Item_CreateItemGetWatcher(xLocalPlayer, ItemCodex.ItemTypes._KeyItem_Fertilizer, 120, 0);
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                    _Dialogue_EnterWorldDialogue("Trip01Buy", false, "");
                }
                else
                {
                    _Dialogue_EnterWorldDialogue("Trip01NoAfford", false, "");
                }
            }
            else if (sCommand == "NoBuyFertilizer")
            {
                // Declining only opens the no-buy line, so nothing changes in the inventory.
                _Dialogue_EnterWorldDialogue("Trip01NoBuy", false, "");
            }
            else if (sCommand == "BuyDesertRose")
            {
                // During a cutscene the answer is ignored and the dialogue is left as it is.
                if (xCutsceneMaster.bInCutscene)
                {
                    return;
                }
                // The rose is paid for first. A local or server game then raises the bought event
                // itself, while a client forwards the flag with argument 0. The success path plays
                // the cue but does not close the dialogue.
                if (xLocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_DesertRosePrice))
                {
                    xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_DesertRosePrice));
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_BoughtDesertRose);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._Event_BoughtDesertRose, 0);
                    }
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                }
                else
                {
                    _Dialogue_EnterWorldDialogue("Farma_RemediIngredient01NoAfford", false, "");
                }
            }
            else if (sCommand == "NoBuyDesertRose")
            {
                // Declining the rose only closes the dialogue with EndDialogueFinal.
                xDialogueSystem.EndDialogueFinal();
            }
            else if (sCommand == "KickGuests")
            {
                // The player's own housing bagman is found by id 100 plus their server player
                // number, so player 2 uses id 102. If that bagman exists its GUI opens, and the
                // dialogue closes either way.
                Bagmen.HousingBagman hsBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((Byte)(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer + 100));
                if (hsBagman != null)
                {
                    hsBagman.EnterGUI();
                }
                xDialogueSystem.EndDialogueFinal();
            }
            else if (sCommand.Contains("NoWeaponStand"))
            {
                // Declining clears the reply flag on every weapon stand that is waiting for one.
                // This substring test runs before the YesWeaponStand test.
                foreach (DynamicEnvironment candidate in this.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (candidate is Housing_WeaponStand)
                    {
                        Housing_WeaponStand stand = candidate as Housing_WeaponStand;
                        if (stand.bAwaitingReply)
                        {
                            stand.bAwaitingReply = false;
                        }
                    }
                }
                xDialogueSystem.EndDialogueFinal();
            }
            else if (sCommand.Contains("YesWeaponStand"))
            {
                // Each stand that awaits a reply is cleared and then toggled. An empty stand takes
                // the player's buffer weapon, and a filled stand hands its weapon back.
                foreach (DynamicEnvironment candidate in this.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (candidate is Housing_WeaponStand)
                    {
                        Housing_WeaponStand stand = candidate as Housing_WeaponStand;
                        if (stand.bAwaitingReply)
                        {
                            stand.bAwaitingReply = false;
                            if (stand.enCurrentWeapon == ItemCodex.ItemTypes.Null)
                            {
                                // The buffer weapon is removed from the inventory and placed on
                                // the stand, and then the weapon slot is set to Null. With no
                                // buffer weapon the stand stays empty.
                                if (CAS.LocalPlayer.xEquipment.xBufferWeapon != null
                                    && CAS.LocalPlayer.xEquipment.xBufferWeapon.enItemType != ItemCodex.ItemTypes.Null)
                                { 
                                    xLocalPlayer.xInventory.RemoveItem(CAS.LocalPlayer.xEquipment.xBufferWeapon.enItemType, 1);
                                    stand.NewWeapon(CAS.LocalPlayer.xEquipment.xBufferWeapon.enItemType, true);
                                    Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Weapon, CAS.LocalPlayer, true);
                                }
                            }
                            else
                            {
                                // The stand's weapon is picked up before RemoveWeapon runs, and
                                // the stand's enCurrentWeapon is read before it is cleared.
                                _Item_PickUp(stand.enCurrentWeapon, xLocalPlayer, true);
                                stand.RemoveWeapon(true);
                            }
                        }
                    }
                }
                xDialogueSystem.EndDialogueFinal();
            }

            //AM-specific: aquarium
            else if (sCommand == "AMPutFishIn")
            {
                // Both aquarium answers clear the big aquarium, store whether other players'
                // fishes are shown, and then refill it. The refill therefore runs after the new
                // setting is stored. If no Arcadia bagman exists, nothing happens and the dialogue
                // stays open.
                Bagmen.ArcadiaBagman bff = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                if (bff != null)
                {
                    bff.xBigAquarium.ClearAquarium(false);
                    CAS.LocalRogueLikeData.bShowOtherPeoplesFishes = true;
                    bff.FillAquarium();
                }
            }
            else if (sCommand == "AMTakeFishOut")
            {
                Bagmen.ArcadiaBagman bff = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                if (bff != null)
                {
                    bff.xBigAquarium.ClearAquarium(false);
                    CAS.LocalRogueLikeData.bShowOtherPeoplesFishes = false;
                    bff.FillAquarium();
                }
            }

            //AM: Aurora Dojo - Arcadia Rogue
            else if (sCommand == "AMDojoTrialStart")
            {
                // The dialogue closes first. Then the local player's dojo instance, indexed by
                // their server player number, enters the UltraBasic challenge if a dojo bagman
                // exists.
                xDialogueSystem.EndDialogue();
                Bagmen.ArcadiaDojoBagman dojo = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaDojoBagman>();
                if (dojo != null)
                {
                    dojo.lxDojoInstances[xLocalPlayer.xEntity.byPlayerNumberOnServer].EnterChallenge(Bagmen.ArcadiaDojoBagman.DojoChallenge.UltraBasic);
                }
            }

            //AM: Shadier Merchant - Arcadia Rogue
            else if (sCommand == "AMAcceptShadierOffer")
            {
                // The merchant's byCurrentIndex selects both the price from liItemCosts and the
                // item from lenItemsForSale.
                Bagmen.ShadierMerchantInRoguelikeBagman shadBagman = _EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>();
                if (shadBagman != null)
                {
                    int cost = shadBagman.liItemCosts[shadBagman.byCurrentIndex];
                    // If the item on offer is the timeshift crystal and the session already holds
                    // one, the dialogue ends with no purchase.
                    if (shadBagman.lenItemsForSale[shadBagman.byCurrentIndex] == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal
                        && CAS.RogueLikeSession.bHasTimeShiftCrystal)
                    {
                        xDialogueSystem.EndDialogue();
                        return;
                    }
                    // The price is compared with the player's base max HP, and max HP must be
                    // strictly greater. For example, max HP 100 against a cost of 100 opens the
                    // can't-afford line.
                    if (CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP > cost)
                    {
                        shadBagman.BuyItem(shadBagman.byCurrentIndex);
                        xDialogueSystem.EndDialogue();
                    }
                    else
                    {
                        _Dialogue_EnterWorldDialogue("ShadierMerchant_CantAfford01", false, "");
                    }
                }
                else
                {
                    xDialogueSystem.EndDialogue();
                }
            }

            //AM: Bow upgrade + LittleJ arcadia rogue
            else if (sCommand.Contains("AMUpgradeBow"))
            {
                // The upgrade tier comes from the first of the digits 1, 2 or 3 found in the
                // command, tested in that order. With none of them the cost stays 0, and the check
                // below always passes.
                int cost = 0;
                if (sCommand.Contains("1"))
                {
                    cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost01);
                }
                else if (sCommand.Contains("2"))
                {
                    cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost02);
                }
                else if (sCommand.Contains("3"))
                {
                    cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost03);
                }
                // With enough gold, the dialogue ends, a bow upgrade watcher is added and the
                // "bowupgrado" string flag is set. Otherwise LittleJ's can't-afford line opens.
                if (cost <= xLocalPlayer.xInventory.GetMoney())
                {
                    xDialogueSystem.EndDialogue();
                    _EntityMaster_AddWatcher(new Watchers.UpgradeBowControl(), true);
                    xGameSessionData.hsActiveStringFlags.Add("bowupgrado");
                }
                else
                {
                    _Dialogue_EnterWorldDialogue("LittleJ_BowUpgradeCantAfford01", false, "");
                }
            }
            else if (sCommand == "AMNoBowUpgrade")
            {
                // Refusing the bow upgrade only opens LittleJ's denied line.
                _Dialogue_EnterWorldDialogue("LittleJ_BowUpgradeDenied01", false, "");
            }

            //AM: shop restore treats + curses
            else if (sCommand == "AMRestoreTreatsAndCurses")
            {
                // The three curse and treat slots are set back to the values the treat-curse menu
                // stored in lenSetupOnMenuEnter.
                CAS.WorldRogueLikeData.enCurseTreatSlot01 = xShopMenu.xTreatCurseMenu.lenSetupOnMenuEnter[0];
                CAS.WorldRogueLikeData.enCurseTreatSlot02 = xShopMenu.xTreatCurseMenu.lenSetupOnMenuEnter[1];
                CAS.WorldRogueLikeData.enCurseTreatSlot03 = xShopMenu.xTreatCurseMenu.lenSetupOnMenuEnter[2];
                // The score multiplier is recomputed only after all three slots are restored, so
                // it is based on the restored setup.
                this._RogueLike_ChangeScoreMultiplier();
                xDialogueSystem.EndDialogue();
                // A server then sends bytes 255 and 35 followed by the three slot ids as UInt16
                // values, in slot order 01 to 03.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage creator = this._Network_CreateMessage();
                    creator.Write((Byte)255);
                    creator.Write((Byte)35);
                    creator.Write((UInt16)CAS.WorldRogueLikeData.enCurseTreatSlot01);
                    creator.Write((UInt16)CAS.WorldRogueLikeData.enCurseTreatSlot02);
                    creator.Write((UInt16)CAS.WorldRogueLikeData.enCurseTreatSlot03);
                    this._Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                }
            }

            //AM: Pet stuff
            else if (sCommand == "AMBuyPetItem")
            {
                // Affordability is checked against iSavedGold in the local roguelike data, and a
                // player who cannot pay gets Oak's can't-afford line.
                int cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetLureCost);
                if (cost > CAS.LocalRogueLikeData.iSavedGold)
                {
                    this._Dialogue_EnterWorldDialogue("Oak_BuyPetItemCantAfford", false, "");
                    return;
                }
                xDialogueSystem.EndDialogueFinal();
                // The shop opens with empty item and recipe lists and is then switched to the pet
                // lure menu in buy mode, which fills its own list with taming items. The price is
                // subtracted and the cue played after the menu is set up.
                this.xShopMenu.OpenShop(new List<ItemDescription>(), new List<Crafting.CraftSystem.DisplayRecipe>(), false, NPCCodex.NPCTypes.Halloween_Bishop, "Nurse", "Neutral", "", "Carpenter_ClientCheer", "shoptitle_perks", false);
                this.xShopMenu.bInMenu = true;
                this.xShopMenu.enCurrentMenu = ShopMenu.ShopType.BuyPetLure;
                this.xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.bWillBuy = true;
                this.xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.FillListWithTamingItems();
                this.xLocalPlayer.xInventory.SubtractMoney(cost);
                this.xSoundSystem.PlayInterfaceCue("Buy_item");
            }
            else if (sCommand == "AMExpandPetLimit")
            {
                // The price rises linearly with the current pet size level. At level 1 it is only
                // the base cost, and at level 3 it is the base plus two per-step increases.
                int cost = SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_BaseCost)
                    + SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_CostIncreasePerStep)
                    * (CAS.LocalRogueLikeData.byPetSizeLevel - 1);
                if (cost > CAS.LocalRogueLikeData.iSavedGold)
                {
                    this._Dialogue_EnterWorldDialogue("Oak_BuyPetItemCantAfford", false, "");
                    return;
                }
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                this.xLocalPlayer.xInventory.SubtractMoney(cost);
                // The level rises after payment. The session's per-connection pet amount level is
                // raised as well, but only when an entry for this connection already exists.
                CAS.LocalRogueLikeData.byPetSizeLevel += 1; //validated
                if (CAS.RogueLikeSession.dibyPetAmountLevel.ContainsKey(CAS.LocalPlayer.iConnectionIdentifier))
                {
                    CAS.RogueLikeSession.dibyPetAmountLevel[CAS.LocalPlayer.iConnectionIdentifier] += 1;
                }
                // Reaching level 2 opens the first bought line, and any later level opens the
                // second.
                if (CAS.LocalRogueLikeData.byPetSizeLevel == 2) _Dialogue_EnterWorldDialogue("Oak_BuyPetMaxSizeIncrease_Bought01", false, "");
                else _Dialogue_EnterWorldDialogue("Oak_BuyPetMaxSizeIncrease_Bought02", false, "");

                // Any networked game, server or client, sends an extended message 39, 4 followed
                // by the local player number and the new pet size level.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    OutMessage creator = this._Network_CreateMessage(NetworkMessageType.ExtendedMessage, true);
                    creator.Write((byte)39);
                    creator.Write((byte)4);
                    creator.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                    creator.Write(CAS.LocalRogueLikeData.byPetSizeLevel);
                    _Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                }
            }

            //AM: Chix
            else if (sCommand == "AMBuyDragonEgg")
            {
                // With enough gold the egg cost is subtracted. When a replay is recording, the
                // same amount is logged there as a negative gold change.
                if (this.xLocalPlayer.xInventory.GetMoney() >= SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost))
                {
                    this.xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost));
                    if (CAS.RecordingReplay != null)
                    {
                        CAS.RecordingReplay.RecordArbitraryGoldChange(-SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost));
                    }
                    // Ownership is stored as a local roguelike flag. Only a local or server game
                    // toggles the world-owner flag on clients. A run flag for the Chix talk is
                    // added before the bought line opens and the egg is picked up.
                    CAS.LocalRogueLikeData.henActiveFlags.Add((FlagCodex.FlagID)FlagResolvers.String2UShort["ChixOwned"]);
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this._ToggleFlagOnClient(FlagCodex.FlagID._Roguelike_WorldOwnerBoughtDragonEgg, true);
                    }
                    xGameSessionData.xRogueLikeSession.AddRunFlag(FlagCodex.FlagID._RoguelikeRUN_TalkedToChixDragonEgg);
                    this._Dialogue_EnterWorldDialogue("Chix_SellDragonEgg_Bought01", false, "");
                    _Item_PickUp(ItemCodex.ItemTypes._Egg_FluffyFeathers, xLocalPlayer, true);
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("Chix_SellDragonEgg_CantAfford01", false, "");
                }
            }

            //AM SPECIAL CONDITION UNTIL HERE

            else if (sCommand == "UpgradeBow1")			// little john refinery upgrade 1
            {
                // The three refinery answers share one shape. UpgradeBow1 uses the level 2 cost
                // handle, UpgradeBow2 level 3 and UpgradeBow3 level 4. Each opens the say-yes
                // line, adds an upgrade watcher and sets "justupgrade".
                int iCost = SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel2);
                if (iCost <= xLocalPlayer.xInventory.GetMoney())
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayYes01", false, "");
                    this._EntityMaster_AddWatcher(new Watchers.UpgradeBowControl(), true);
                    xGameSessionData.hsActiveStringFlags.Add("justupgrade");
                    // Little John's enQuestUpdate is set to None unless the
                    // GoLittleJohnRefineryFirstTime flag is already set. The lookup casts the
                    // named Fields_LittleJohn entity to NPC.
                    if (!CAS.Flags.Contains((FlagCodex.FlagID)FlagResolvers.String2UShort["GoLittleJohnRefineryFirstTime"]))
                    {
                        (this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_LittleJohn] as NPC).enQuestUpdate = Quests.QuestCodex.QuestID.None;
                    }
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_CantAfford", false, "");
                }
            }
            else if (sCommand == "UpgradeBow2")			// little john refinery upgrade 2
            {

                int iCost = SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel3);
                if (iCost <= xLocalPlayer.xInventory.GetMoney())
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayYes01", false, "");
                    this._EntityMaster_AddWatcher(new Watchers.UpgradeBowControl(), true);
                    xGameSessionData.hsActiveStringFlags.Add("justupgrade");
                    // The same clearing as in UpgradeBow1, but it depends on the
                    // GetLevelIIIBowFromOliver flag instead.
                    if (!CAS.Flags.Contains((FlagCodex.FlagID)FlagResolvers.String2UShort["GetLevelIIIBowFromOliver"]))
                    {
                        (this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_LittleJohn] as NPC).enQuestUpdate = Quests.QuestCodex.QuestID.None;
                    }
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_CantAfford", false, "");
                }
            }
            else if (sCommand == "UpgradeBow3")			// little john refinery upgrade 3
            {
                int iCost = SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel4);
                if (iCost <= xLocalPlayer.xInventory.GetMoney())
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayYes01", false, "");
                    this._EntityMaster_AddWatcher(new Watchers.UpgradeBowControl(), true);
                    // The third upgrade clears Little John's quest update with no flag check and
                    // uses its own second can't-afford line.
                    xGameSessionData.hsActiveStringFlags.Add("justupgrade");
                    (this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_LittleJohn] as NPC).enQuestUpdate = Quests.QuestCodex.QuestID.None;
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_CantAfford02", false, "");
                }
            }
            else if (sCommand == "NoUpgradeBow1")			// little john no upgrade 1
            {
                // Each refusal opens its own numbered say-no line and changes nothing else.
                this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayNo01", false, "");
            }
            else if (sCommand == "NoUpgradeBow2")			// little john no upgrade 2
            {
                this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayNo02", false, "");
            }
            else if (sCommand == "NoUpgradeBow3")			// little john no upgrade 3
            {
                this._Dialogue_EnterWorldDialogue("LittleJohn_CanUpgradeBow_SayNo03", false, "");
            }
            else if (sCommand == "ClientBuyFlask2")
            {
                // The dialogue ends first. A player who already has two or more potion slots gets
                // nothing more.
                this.xDialogueSystem.EndDialogue();
                if (this.xLocalPlayer.xInventory.iMaxPotions >= 2)
                {
                    return;
                }
                if (this.xLocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_Potion_CostToBuySecond))
                {
                    // Buying marks the pumpkin inspection side quest as completed on this
                    // character and takes the price. It then shows the single-potion display item,
                    // grants the flask with -1 and rechecks quests.
                    this.xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Add(Quests.QuestCodex.QuestID._SideQuest_PumpkinInspection);
                    this.xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_Potion_CostToBuySecond));
                    this._Item_CreateItemGetWatcher(this.xLocalPlayer, ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY, 60, 0);
                    this._Player_GetPotionFlask(this.xLocalPlayer, -1);
                    this._NPC_CheckForQuests();
                }
                else
                {
                    this._Dialogue_EnterWorldDialogue("Remedi_ClientBuyPotionFlask_NotEnoughMoney", false, "");
                }
            }

            //open Pine Nut Run labyrinth
            else if (sCommand == "PineOfficeKey1")
            {
                // Each office key answer sends instruction 4 to bagman slot 0 with its key number,
                // 1 to 4, and then advances the dialogue with skip mode off.
                Bagmen.Bagman dbm = this.xEntityMaster.dbyxBagmen[0];
                dbm.OnInstruction(4, 1);
                this.xDialogueSystem.bInSkipMode = false;
                this.xDialogueSystem.ProgressDialogue();
            }
            else if (sCommand == "PineOfficeKey2")
            {
                Bagmen.Bagman dbm = this.xEntityMaster.dbyxBagmen[0];
                dbm.OnInstruction(4, 2);
                this.xDialogueSystem.bInSkipMode = false;
                this.xDialogueSystem.ProgressDialogue();
            }
            else if (sCommand == "PineOfficeKey3")
            {
                Bagmen.Bagman dbm = this.xEntityMaster.dbyxBagmen[0];
                dbm.OnInstruction(4, 3);
                this.xDialogueSystem.bInSkipMode = false;
                this.xDialogueSystem.ProgressDialogue();
            }
            else if (sCommand == "PineOfficeKey4")
            {
                Bagmen.Bagman dbm = this.xEntityMaster.dbyxBagmen[0];
                dbm.OnInstruction(4, 4);
                this.xDialogueSystem.bInSkipMode = false;
                this.xDialogueSystem.ProgressDialogue();
            }
            else if (sCommand == "PineOfficeKeyLeave")
            {
                // Leaving the office sends instruction 5 and ends the dialogue instead of
                // advancing it.
                this.xEntityMaster.dbyxBagmen[0].OnInstruction(5);
                this.xDialogueSystem.EndDialogue();
            }

            else if (sCommand.Contains("house_"))
            {
                // The owner number defaults to 0 and is set by exact command. house_self uses the
                // local player's server number, and house_number0 to house_number3 use 0 to 3. Any
                // other text containing "house_" keeps 0.
                Byte ownerNr = 0;
                if (sCommand == "house_self")
                {
                    ownerNr = CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
                }
                else if (sCommand == "house_number0") ownerNr = 0;
                else if (sCommand == "house_number1") ownerNr = 1;
                else if (sCommand == "house_number2") ownerNr = 2;
                else if (sCommand == "house_number3") ownerNr = 3;

                // Housing bagmen use the id 100 plus the owner number, so house_number3 looks up
                // 103. A missing bagman just ends the dialogue.
                Bagmen.HousingBagman hsBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((Byte)(100 + ownerNr));
                if (hsBagman == null)
                {
                    xDialogueSystem.EndDialogue();
                    return;
                }
                // While the owner is in the decoration GUI remotely, entry is refused with a
                // localized notice line, and the dialogue is not ended.
                if (hsBagman.bRemoteOwnerInGUI)
                {
                    this._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText( "NoticesAndTips", "MultiplayerHouseDecorationNotice_CantEnter"), false);
                    return;
                }

                //Successful entry

                //Visual season change
                RenderMaster.enPlayfieldPassOne = hsBagman.enCurrentSeason;
                // The playfield render pass has just been set to the house's season. The season
                // change bagman, if present, takes the same season and applies it at once.
                Bagmen.SeasonChangeBagman scBagman = this._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (scBagman != null)
                {
                    scBagman.enCurrentSeason = hsBagman.enCurrentSeason;
                    scBagman.DoImmediateChanges();
                }

                //Alternating house pieces to match season
                if (hsBagman.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Default)
                {
                    // The Default pass switches the house's seasonal pieces to the "mixed" set.
                    // Summer and fall use their own sets, and any other season uses "winter".
                    hsBagman.ChangeAllSeasonItems("mixed");
                }
                else
                {
                    if (hsBagman.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Summer)
                    {
                        hsBagman.ChangeAllSeasonItems("summer");
                    }
                    else if (hsBagman.enCurrentSeason == RenderMaster.PlayfieldRenderPass.Season_Fall)
                    {
                        hsBagman.ChangeAllSeasonItems("fall");
                    }
                    else
                    {
                        hsBagman.ChangeAllSeasonItems("winter");
                    }
                }

                //end the dialogue and enter the house
                xDialogueSystem.EndDialogue();
                // The dialogue has already ended when the player is phased to the house entrance
                // point, using an empty rectangle and the value 1.
                Microsoft.Xna.Framework.Vector2 entrancePoint = hsBagman.xParentHouse.GetHouseEntrancePoint();
                _Level_CommencePhasing(CAS.LocalPlayer, new Level.PhasingField(Microsoft.Xna.Framework.Rectangle.Empty, entrancePoint, 1));

                // The enter-house trigger receives the same bagman id, 100 plus the owner number.
                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Roguelike_EnterHouse, (Byte)(100+ownerNr) );

                // A server sends 252, 14, its own player number and then the owner number. A
                // client sends 252, 14 and only the owner number. Local games send nothing.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage creator = _Network_CreateMessage();
                    creator.Write((Byte)252);
                    creator.Write((Byte)14);
                    creator.Write(xLocalPlayer.xEntity.byPlayerNumberOnServer);
                    creator.Write(ownerNr);
                    _Network_SendMessage(creator, SequenceChannel.PlayerStuff_7);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage creator = _Network_CreateMessage();
                    creator.Write((Byte)252);
                    creator.Write((Byte)14);
                    creator.Write(ownerNr);
                    _Network_SendMessage(creator, SequenceChannel.PlayerStuff_7);
                }
            }

            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArenaWaitingRoom)
            {
                // From here the chain branches on the current zone. Inside each zone block only
                // the listed commands act, so any other answer in that zone leaves the dialogue
                // open and never reaches the later branches.
                if (sCommand == "EnterArena")
                {
                    // While the sponsor side quest is active, the arena switch passes 5 and
                    // returns. Otherwise the automatic switch is used, and both paths end the
                    // dialogue with EndDialogueFinal.
                    if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors))
                    {
                        Program.game._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 5);
                        this.xDialogueSystem.EndDialogueFinal();
                        return;
                    }
                    else
                    {
                        _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                        this.xDialogueSystem.EndDialogueFinal();
                    }
                }
            }

            //Arena Reception
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArenaReception)
            {
                // CompeteInArena opens the challenge menu and leaves the dialogue to it.
                if (sCommand == "CompeteInArena")
                {
                    this._State_EnterNewGenericMenu(new ChallengeMenu());
                    return;
                }
                else if (sCommand == "Challenge01")
                {
                    // Challenge01 and Challenge02 switch to the arena with 1 and 2 and both set
                    // the "EnterArena_Mos" string flag before ending the dialogue.
                    _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 1);
                    xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
                else if (sCommand == "Challenge02")
                {
                    _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 2);
                    xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
            }

            //Collectors HQ main hall
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.CollectorsHQ_MainHall)
            {
                if (sCommand == "TakeFirstQuest")
                {
                    // TakeFirstQuest, Memory_Phaseman and Memory_Gundam use the automatic level
                    // switch, while Memory_GigaSlime passes 4 to the arena switch.
                    _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
                else if (sCommand == "Memory_GigaSlime")
                {
                    _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 4);
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
                else if (sCommand == "Memory_Phaseman")
                {
                    _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.MemoryRoom_Phaseman), 0);
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
                else if (sCommand == "Memory_Gundam")
                {
                    _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.MemoryRoom_Gund4m), 0);
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
                else if (sCommand == "GoFestival")
                {
                    // GoFestival raises the in-festival-field story flag with argument 0 and ends
                    // the dialogue.
                    _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_InFestivalField, 0);
                    xDialogueSystem.EndDialogueFinal();
                    return;
                }
            }

            //Evergrind City
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main)
            {
                if (sCommand == "GetFish")
                {
                    // The fishing rod line opens first. Then Haddock, if found, has his behaviour
                    // replaced with a static one.
                    _Dialogue_EnterWorldDialogue("HaddockGiveFishRod", false, "");
                    NPC haddock = _NPC_FindByType(NPCCodex.NPCTypes.Evergrind_Haddock);
                    if (haddock != null)
                    {
                        haddock.xBehaviour = new Behaviours.StaticBehaviour();
                    }
                }
                else if (sCommand == "BuyHouse")
                {
                    // A successful purchase pays, ends the dialogue, plays the cue and gives the
                    // home key. It then adds a fixed starter furniture set that includes four
                    // chairs and two wall candle lamps.
                    bool canAfford = xLocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_HousePrice);
                    if (canAfford)
                    {
                        xLocalPlayer.xInventory.SubtractMoney(SpellVariable.GetInt(SpellVariable.Handle.Misc_HousePrice));
                        xDialogueSystem.EndDialogue();
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");
                        _Item_PickUp(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, xLocalPlayer, true);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Table_BasicBigWood, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Table_BasicLongWood, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Chair_BasicWood, 4);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Table_BasicShortWood, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_BedWood, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_BookCaseWood, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Decoration_BookRed, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Decoration_CandleStick, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Decoration_LampCandles, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_LampCandle, 2);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Window_ShortGreen, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_WallType00, 1);
                        xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_FloorType00, 1);
                        // The key's display is created after the furniture is in the inventory,
                        // with 140 and 0.
                        _Item_CreateItemGetWatcher(xLocalPlayer, ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 140, 0, true);
                        // The player's own housing bagman, id 100 plus their server number,
                        // refreshes its colliders if it exists.
                        Bagmen.HousingBagman hsBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((Byte)(100 + CAS.LocalPlayer.xEntity.byPlayerNumberOnServer));
                        if (hsBagman != null)
                        {
                            hsBagman.RefreshColliders();
                        }
                        // A local or server game schedules the bought line after a 120 delay and
                        // sets the "justboughthouse" string flag and the house-built flag. A
                        // server also sends extended message 24 with a trailing 0.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _EntityMaster_AddWatcher(new Watchers.StartDialogueAfterDelayWatcher(120, "PurchaseHomeLocalOrServer_Bought"), true);
                            xGameSessionData.hsActiveStringFlags.Add("justboughthouse");
                            xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Event_HouseBuilt);
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                OutMessage creator = _Network_CreateMessage(NetworkMessageType.ExtendedMessage, true);
                                creator.Write((Byte)24);
                                creator.Write((Byte)0);
                                _Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                            }
                        }
                        else
                        {
                            // A client picks its delayed line by whether the house-built flag is
                            // already in the session. In the built case, "justboughthouse" is
                            // added only when "_justboughthouse" is already present.
                            if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Event_HouseBuilt))
                            {
                                _EntityMaster_AddWatcher(new Watchers.StartDialogueAfterDelayWatcher(120, "PurchaseHomeClient_Bought_NotBuilt"), true);
                                xGameSessionData.hsActiveStringFlags.Add("clientbought");
                            }
                            else
                            {
                                _EntityMaster_AddWatcher(new Watchers.StartDialogueAfterDelayWatcher(120, "PurchaseHomeClient_Bought_Built"), true);
                                if (xGameSessionData.hsActiveStringFlags.Contains("_justboughthouse"))
                                {
                                    xGameSessionData.hsActiveStringFlags.Add("justboughthouse");
                                }
                            }
                            // Every client sends extended message 24 with no further bytes,
                            // whichever line it scheduled.
                            OutMessage creator = _Network_CreateMessage(NetworkMessageType.ExtendedMessage, true);
                            creator.Write((Byte)24);
                            _Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                        }
                        // Quests are rechecked once after either network path.
                        _NPC_CheckForQuests();
                    }
                    else
                    {
                        _Dialogue_EnterWorldDialogue("PurchaseHomeLocalOrServer_NotEnoughMoney", false, "");
                    }
                }
                else if (sCommand == "NoBuyHouse")
                {
                    // Declining the house only opens the no-buy line.
                    _Dialogue_EnterWorldDialogue("PurchaseHomeLocalOrServer_NoBuy", false, "");
                }
                else if (sCommand == "PayBelmont")
                {
                    // The Belmont payment needs at least 8200 gold. A local or server game
                    // triggers the Jones quest flag with 21. A client forwards it with 22, 23 or
                    // 24 for player numbers 1, 2 and 3, and any other client number sends nothing.
                    if (xLocalPlayer.xInventory.GetMoney() >= 8200)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _Trigger_HandleTriggerEvent(FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones, 21);
                        }
                        else if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 1)
                        {
                            _Trigger_SendFlagToServer(FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones, 22);
                        }
                        else if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 2)
                        {
                            _Trigger_SendFlagToServer(FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones, 23);
                        }
                        else if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 3)
                        {
                            _Trigger_SendFlagToServer(FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones, 24);
                        }
                    }
                    else
                    {
                        // Too little gold opens Belmont's can't-afford line instead.
                        _Dialogue_EnterWorldDialogue("Belmont_JonesQuest01_CantAfford", false, "");
                    }
                }
            }

            //Festival
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Festival)
            {
                // The festival answers follow one rule: a local or server game raises the flag
                // itself, and a client forwards it with argument 0.
                if (sCommand == "GoStrengthGame")
                {

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength, 0);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength, 0);
                    }
                }
                else if (sCommand == "GoFishingGame")
                {
                    if (xGameSessionData.henActiveFlags.Contains((FlagCodex.FlagID)FlagResolvers.String2UShort["EventEvergrind_Land_Emptied"]))
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing, 0);
                        }
                        else
                        {
                            _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing, 0);
                        }
                    }
                    else
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing, 0);
                        }
                        else
                        {
                            _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing, 0);
                        }
                    }
                }
                else if (sCommand == "ResetFestival")
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // ResetFestival and ExitFestival raise the same festival-over flag.
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver, 0);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver, 0);
                    }
                }
                else if (sCommand == "GoRunningGame")
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning, 0);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning, 0);
                    }
                }
                else if (sCommand == "TakePhoto")
                {
                    // TakePhoto ends the dialogue before the photo flag is raised or sent.
                    this.xDialogueSystem.EndDialogue();
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_TakePhoto, 0);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_TakePhoto, 0);
                    }
                }

                //Marino groom choice
                else if (sCommand == "MarinoGroom")
                {
                    // Each groom choice goes to the festival bagman both locally and over the
                    // network. Marino uses instruction 12 and Dalbedex uses 13. The option values
                    // are Leave 0, Groom 1, Bride 2, Yeti 3 and Chicken 4.
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(12, 1);
                        fidBagman.SendNetworkInstruction(12, 1);
                    }
                }
                else if (sCommand == "MarinoBride")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(12, 2);
                        fidBagman.SendNetworkInstruction(12, 2);
                    }
                }
                else if (sCommand == "MarinoYeti")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(12, 3);
                        fidBagman.SendNetworkInstruction(12, 3);
                    }
                }
                else if (sCommand == "MarinoChicken")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(12, 4);
                        fidBagman.SendNetworkInstruction(12, 4);
                    }
                }
                else if (sCommand == "MarinoLeave")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(12, 0);
                        fidBagman.SendNetworkInstruction(12, 0);
                    }
                }

                //Dalbedex groom choice
                else if (sCommand == "DalbedexGroom")
                {
                    // The Dalbedex choices mirror Marino's, with instruction 13 and the same
                    // option values.
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(13, 1);
                        fidBagman.SendNetworkInstruction(13, 1);
                    }
                }
                else if (sCommand == "DalbedexBride")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(13, 2);
                        fidBagman.SendNetworkInstruction(13, 2);
                    }
                }
                else if (sCommand == "DalbedexYeti")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(13, 3);
                        fidBagman.SendNetworkInstruction(13, 3);
                    }
                }
                else if (sCommand == "DalbedexChicken")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(13, 4);
                        fidBagman.SendNetworkInstruction(13, 4);
                    }
                }
                else if (sCommand == "DalbedexLeave")
                {
                    this.xDialogueSystem.EndDialogue();
                    Bagmen.FestivalInEvergrindBagman fidBagman = this._EntityMaster_GetBagmanOfType<Bagmen.FestivalInEvergrindBagman>();
                    if (fidBagman != null)
                    {
                        fidBagman.OnInstruction(13, 0);
                        fidBagman.SendNetworkInstruction(13, 0);
                    }
                }
                else if (sCommand == "ExitFestival")
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver, 0);
                    }
                    else
                    {
                        _Trigger_SendFlagToServer(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver, 0);
                    }
                }
            }

            //Slime altar
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.MountBloom_OutsideRight)
            {
                // The altar loop maps indexes 0 to 3 onto green, blue, red and orange, each with
                // its own flag, goo item and command. Only the index whose command matches does
                // anything.
                for (int slimeIndex = 0; slimeIndex < 4; slimeIndex++)
                {
                    FlagCodex.FlagID slimeFlag = FlagCodex.FlagID._Event_SlimeAltar_PlacedGreenSlime;
                    ItemCodex.ItemTypes slimeItem = ItemCodex.ItemTypes.StickyMucus;
                    String slimeCommand = "PlaceSlime_Green";
                    if (slimeIndex == 1)
                    {
                        slimeFlag = FlagCodex.FlagID._Event_SlimeAltar_PlacedBlueSlime;
                        slimeItem = ItemCodex.ItemTypes._Misc_IcyGoo;
                        slimeCommand = "PlaceSlime_Blue";
                    }
                    else if (slimeIndex == 2)
                    {
                        slimeFlag = FlagCodex.FlagID._Event_SlimeAltar_PlacedRedSlime;
                        slimeItem = ItemCodex.ItemTypes._Misc_RedGoo;
                        slimeCommand = "PlaceSlime_Red";
                    }
                    else if (slimeIndex == 3)
                    {
                        slimeFlag = FlagCodex.FlagID._Event_SlimeAltar_PlacedOrangeSlime;
                        slimeItem = ItemCodex.ItemTypes._Misc_Desert_OrangeGoo;
                        slimeCommand = "PlaceSlime_Orange";
                    }
                    // The required amount comes from one SpellVariable shared by all four colours,
                    // and the owned amount is read for the colour being checked.
                    int requiredAmount = SpellVariable.GetInt(SpellVariable.Handle.Misc_RequiredSlimeForAltar);
                    int ownedAmount = xLocalPlayer.xInventory.GetAmount(slimeItem);
                    if (sCommand == slimeCommand)
                    {
                        // A colour that is already placed just ends the dialogue. Otherwise, with
                        // enough goo, the required amount is removed and the flag is raised
                        // locally or sent to the server with the player number. With too little,
                        // the not-enough line opens.
                        if (!CAS.Flags.Contains(slimeFlag))
                        {
                            if (ownedAmount >= requiredAmount)
                            {
                                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    xLocalPlayer.xInventory.RemoveItem(slimeItem, requiredAmount);
                                    _Trigger_HandleTriggerEvent(slimeFlag);
                                }
                                else
                                {
                                    xLocalPlayer.xInventory.RemoveItem(slimeItem, requiredAmount);
                                    _Trigger_SendFlagToServer(slimeFlag, xLocalPlayer.xEntity.byPlayerNumberOnServer);
                                }
                                xDialogueSystem.EndDialogue();
                            }
                            else
                            {
                                _Dialogue_EnterWorldDialogue("SlimeAltarInspect_NotEnough", false, "");
                            }
                        }
                        else
                        {
                            xDialogueSystem.EndDialogue();
                        }
                    }
                }
                // The altar block returns for every command, so an answer that matches no colour
                // leaves the dialogue open.
                return;
            }

            //Evergrind Fields
            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindFields_South)
            {
                if (sCommand == "PlaceCarrots")
                {
                    // Both paths remove 20 carrots. A client then sends generic message 2, 0
                    // instead of raising the flag, and the dialogue ends either way.
                    if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xLocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes.Carrot, 20);
                        _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_PlacedCarrots);
                    }
                    else
                    {
                        xLocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes.Carrot, 20);
                        _Network_Client_SendGeneric(2, 0);
                    }
                    xDialogueSystem.EndDialogue();
                    return;
                }
                else if (sCommand == "PlayBow")
                {
                    // Bagman slot 0 is cast to the archer game bagman. While a game is active the
                    // answer is ignored.
                    Bagmen.ArcherGameBagman archerBagman = xEntityMaster.dbyxBagmen[0] as Bagmen.ArcherGameBagman;
                    if (archerBagman.bGameActive)
                    {
                        return;
                    }
                    // Starting costs 50 gold. The gold is checked before WantToStart and
                    // subtracted after it, and then the dialogue ends.
                    if (xLocalPlayer.xInventory.GetMoney() < 50)
                    {
                        _Dialogue_EnterWorldDialogue("Robin_WannaStartGame_CantAfford", false, "");
                        return;
                    }
                    archerBagman.WantToStart();
                    xLocalPlayer.xInventory.SubtractMoney(50);
                    xDialogueSystem.EndDialogue();
                    return;
                }
            }

            else if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map01)
            {
                // These answers only choose the fun or no-fun follow-up line.
                if (sCommand == "HasFun")
                {
                    _Dialogue_EnterWorldDialogue("Zhamla_FirstZone02fun", false, "");
                }
                else if (sCommand == "NoHasFun")
                {
                    _Dialogue_EnterWorldDialogue("Zhamla_FirstZone02nofun", false, "");
                }
            }

            //AM Global Stuff
            else if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                // The roguelike answers are reached only when no zone block above matched the
                // current level.
                if (sCommand == "TakeBet")
                {
                    this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Roguelike_TakeBet);
                    this.xDialogueSystem.EndDialogue();
                }
                else if (sCommand == "CancelQuest")
                {
                    // Only a local or server game can cancel, and a client gets a prompt line and
                    // returns. Cancelling clears the active quest and the journal's active list,
                    // advances the dialogue, removes the HUD's tracked quest and rechecks quests.
                    if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Dialogue_EnterWorldDialogue("Prompt_ClientsCantCancelQuests", false, "");
                        return;
                    }
                    CAS.LocalRogueLikeData.enActiveQuest = Quests.QuestCodex.QuestID.None;
                    this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                    this.xDialogueSystem.ProgressDialogue();
                    this.xHUD.xTrackedQuest = null;
                    this._NPC_CheckForQuests();

                    // A server then broadcasts the 253, 80 message with the quest value 44000 and
                    // a trailing 2.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage creator = this._Network_CreateMessage();
                        creator.Write((Byte)253);
                        creator.Write((Byte)80);
                        creator.Write((UInt16)44000);
                        creator.Write((Byte)2);
                        this._Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                    }
                }
                else if (sCommand == "KillRogue")
                {
                    // The timeshift crystal is cleared before game over. Each active spell
                    // instance gets OnDestroy inside the loop, and the dictionary is emptied only
                    // after the loop, because changing it during foreach would throw.
                    CAS.RogueLikeSession.bHasTimeShiftCrystal = false;
                    _State_GameOver();
                    foreach (ISpellInstance spellInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        spellInstance.OnDestroy();
                    }
                    this.xEntityMaster.dixActiveSpellInstances.Clear();
                    this.xDialogueSystem.EndDialogue();
                }
                else if (sCommand == "AMSkipQuest")
                {
                    // The dialogue ends and the saved query quest is skipped. A server announces
                    // the skip with a trailing 3.
                    this.xDialogueSystem.EndDialogue();
                    _RogueLike_SkipQuest(xGameSessionData.xRogueLikeSession.enQuestSavedForQuery);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage creator = this._Network_CreateMessage();
                        creator.Write((Byte)253);
                        creator.Write((Byte)80);
                        creator.Write((UInt16)xGameSessionData.xRogueLikeSession.enQuestSavedForQuery);
                        creator.Write((Byte)3);
                        this._Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                    }
                    // The return to New Arcadia happens only when there is exactly one player. The
                    // saved quest id is reset to None last, because both the skip and the message
                    // read it first.
                    if (dixPlayers.Count == 1)
                    {
                        _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0);
                    }
                    xGameSessionData.xRogueLikeSession.enQuestSavedForQuery = Quests.QuestCodex.QuestID.None;
                }
                else if (sCommand == "AMRepeatQuest")
                {
                    // The saved quest is instantiated and, in roguelike mode, made the only active
                    // quest. On a server this is followed by a 253, 80 broadcast ending in 1. The
                    // popup and journal entry then follow, as in AMTakeQuest.
                    Quests.QuestCodex.QuestID questID = xGameSessionData.xRogueLikeSession.enQuestSavedForQuery;
                    Quests.Quest newQuest = Quests.QuestCodex.GetQuestInstance(questID);
                    if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                    {
                        xGlobalData.xLocalRoguelikeData.enActiveQuest = questID;
                        xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                        _NPC_CheckForQuests();

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            OutMessage creator = _Network_CreateMessage();
                            creator.Write((Byte)253);
                            creator.Write((Byte)80);
                            creator.Write((UInt16)questID);
                            creator.Write((Byte)1);
                            this._Network_SendMessage(creator, SequenceChannel.StateStuff_4);
                        }
                    }
                    this.xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(newQuest, base.Content));
                    this.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(newQuest);
                }
                else if (sCommand == "BuyMedicine?")
                {
                    // In any networked game, every player must hold at least 2000 gold. For
                    // example, three players with two who can pay give 2 against 3, and the
                    // not-enough line opens. Alone, only the local player's gold is checked.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        Int32 successfulLoans = 0;
                        foreach (PlayerView player in this.dixPlayers.Values)
                        {
                            if (player.xInventory.GetMoney() >= 2000)
                            {
                                successfulLoans++;
                            }
                        }
                        if (successfulLoans == this.dixPlayers.Count)
                        {
                            this._Dialogue_EnterWorldDialogue("Nurse_MedicinePurchaseMultiplayer", false, "");
                            return;
                        }
                        else
                        {
                            this._Dialogue_EnterWorldDialogue("Nurse_MedicineNotEnoughMultiplayer", false, "");
                        }
                    }
                    else
                    {
                        if (xLocalPlayer.xInventory.GetMoney() >= 2000)
                        {
                            this._Dialogue_EnterWorldDialogue("Nurse_MedicinePurchase", false, "");
                        }
                        else
                        {
                            this._Dialogue_EnterWorldDialogue("Nurse_MedicineNotEnough", false, "");
                        }
                    }
                }
                else if (sCommand == "HealPls")
                {
                    // HealPls closes the dialogue before opening the nurse menu.
                    this.xDialogueSystem.EndDialogue();
                    this._NPCInteraction_NurseMenu();
                }
                else if (sCommand == "BuyMedicine!")
                {
                    // Only a local or server game raises the second-chance medicine flag and
                    // closes the dialogue. A client gets the Prompt_ClientsCantTakeDecision line.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Roguelike_BuySecondChanceMedicine);
                        this.xDialogueSystem.EndDialogue();
                    }
                    else
                    {
                        _Dialogue_EnterWorldDialogue("Prompt_ClientsCantTakeDecision", false, "");
                    }
                }
                else if (sCommand == "PublicReplay")
                {
                    // The replay privacy values are public 2, friends 1 and private 0, and each
                    // answer then ends the dialogue.
                    _RogueLike_ChangeReplayPrivacy(2);
                    xDialogueSystem.EndDialogue();
                }
                else if (sCommand == "FriendsReplay")
                {
                    _RogueLike_ChangeReplayPrivacy(1);
                    xDialogueSystem.EndDialogue();
                }
                else if (sCommand == "PrivateReplay")
                {
                    _RogueLike_ChangeReplayPrivacy(0);
                    xDialogueSystem.EndDialogue();
                }
            }
            else if (sCommand.Contains("MorganPassword"))
            {
                // MorganPasswordA maps to 0 and MorganPasswordB to 1, and any other command
                // containing "MorganPassword" maps to 2. The value is sent as instruction 6 to
                // bagman slot 0 after the dialogue ends.
                Byte which;
                if (sCommand == "MorganPasswordA")
                {
                    which = 0;
                }
                else if (sCommand == "MorganPasswordB")
                {
                    which = 1;
                }
                else
                {
                    which = 2;
                }
                xDialogueSystem.EndDialogue();
                this.xEntityMaster.dbyxBagmen[0].OnInstruction(6, which);
                return;
            }
            else
            {
                // Any answer that no earlier test matched, outside the zone and roguelike blocks,
                // just ends the dialogue.
                xDialogueSystem.EndDialogue();
            }

        }
    }
}
