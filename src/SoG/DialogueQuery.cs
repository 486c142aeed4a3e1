/*
 * Builds and hands out the multiple-choice prompts that dialogue shows, each an ordered list of
 * answers pairing a display string with a command string. Init fills a static table of named
 * prompts and resolves every label through CAS.GetLibraryText at that moment. GetQuery then
 * returns the stored instance for a key after Reset restores its starting selection and zeroes its
 * counter, or null for an unknown key. The "WhichHouse" prompt is the exception and is rebuilt on
 * each call from the current players' inventories. Cached prompts are single shared instances, so
 * selection or counter changes made through one reference stay until the next GetQuery resets
 * them.
 */
using System;
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// Holds one prompt: its ordered answers, the index currently picked, a money flag and a small
    /// counter ticked by Update. The constructors only store the starting index in iBaseSelection,
    /// so a newly built instance reports iSelection -1 until Reset copies the base value over.
    /// </summary>
    public class DialogueQuery
    {
        /// <summary>
        /// Two-byte enum with a single member, StartQuestQuintus, whose value is 0; nothing in this
        /// class reads it.
        /// </summary>
        public enum ClientSendAnswer : ushort
        {
            StartQuestQuintus
        }

        /// <summary>
        /// One selectable line: sText is what is shown, and sCommand is the string that identifies
        /// the outcome of choosing it. Many prompts share commands such as EndDialogue and
        /// ContinueDialogue, so the command alone does not tell which prompt produced it.
        /// </summary>
        public class Answer
        {
            public String sText;
            public String sCommand;

            /// <summary>
            /// Stores both strings as given, with no null or empty checks; the parameter order is
            /// text first, command second.
            /// </summary>
            public Answer(String sText, String sCommand)
            {
                this.sCommand = sCommand;
                this.sText = sText;
            }
        }

        /// <summary>
        /// Answers in display order; iSelection and iBaseSelection are indexes into this list. It
        /// starts empty, and the constructors append to it in argument order.
        /// </summary>
        public List<Answer> lxAnswers = new List<Answer>();
        /// <summary>
        /// Currently picked answer index. It defaults to -1, and in this class only Reset changes
        /// it, copying iBaseSelection; nothing here checks it against lxAnswers.Count.
        /// </summary>
        public int iSelection = -1;
        /// <summary>
        /// Set only by the three-argument constructor and false otherwise; this class stores it but
        /// never reads it.
        /// </summary>
        public bool bShowMoney;
        /// <summary>
        /// Tick counter driven by Update. A fresh instance starts at 1, but Reset sets it to 0, and
        /// Update alone never moves it off 0.
        /// </summary>
        public int iCounter = 1;
        /// <summary>
        /// Starting selection that each Reset restores. It stays -1 with the parameterless
        /// constructor. Init passes 0, 1 or -1; for example, ArenaEnter passes 1, so its second
        /// answer, NotYet, is the starting pick.
        /// </summary>
        int iBaseSelection = -1;

        /// <summary>
        /// Named prompt table keyed by the exact, case-sensitive string given to GetQuery. It is
        /// static and filled only by Init, so before Init runs every key except WhichHouse returns
        /// null.
        /// </summary>
        static Dictionary<String, DialogueQuery> dsxQueries = new Dictionary<string, DialogueQuery>();

        /// <summary>
        /// WhichHouse is checked first and built fresh. Every other key is looked up in dsxQueries,
        /// and a hit is Reset before it is returned so iSelection and iCounter start from their
        /// base values. A miss returns null, so callers must handle that case.
        /// </summary>
        public static DialogueQuery GetQuery(String sKey)
        {
            // Built per call rather than stored, because the answers depend on which players hold
            // a home key at this moment.
            if (sKey == "WhichHouse")
            {
                // Collects the server player number of every player in dixPlayers that holds at
                // least one home key, the local player included.
                List<byte> lAnserables = new List<byte>();

                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                {
                    if (xPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) > 0)
                        lAnserables.Add(xPlayer.xEntity.byPlayerNumberOnServer);
                }
                // The array is sized before the local player is removed from the list, which
                // leaves one slot for the "mine" answer. Example: local player 1 and players 2 and
                // 3 all hold keys. The array gets 3 slots and the list drops to [2, 3]. Slot 0
                // takes the "mine" answer, and slots 1 and 2 take players 2 and 3.
                Answer[] axAns = new Answer[lAnserables.Count];
                // List.Remove drops only the first matching number. When the local player's number
                // is not in the list, it leaves the list unchanged.
                lAnserables.Remove(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);

                // Offset for the other players' answers: 0 when there is no "mine" answer, 1 when
                // slot 0 holds it.
                int ca = 0;
                // The local player's own house comes first and uses command house_self.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) > 0)
                {
                    axAns[0] = new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Mine"), "house_self");
                    ca = 1;
                }
                // The remaining key holders follow in dixPlayers enumeration order, each labelled
                // with the player's name.
                for (int x = 0; x < lAnserables.Count; x++)
                {
                    String sName = Program.game._Dialogue_GetPlayerNameByNumber(lAnserables[x]);
                    // The command embeds the player number in decimal; for example, player 2 gives
                    // house_number2.
                    axAns[x + ca] = new Answer(sName, "house_number" + lAnserables[x]);
                }
                // Starting selection 0 picks the first answer, which is the local player's own
                // house whenever they hold a key. Reset is applied here the same way as for stored
                // prompts.
                return new DialogueQuery(0, axAns).Reset();
            }


            // A hit returns the single stored instance for that key rather than a new one, after
            // Reset has run on it.
            if (dsxQueries.ContainsKey(sKey))
                return dsxQueries[sKey].Reset();
            else
                return null;

        }

        /// <summary>
        /// Rebuilds the whole table. Clear runs first because Dictionary.Add throws on an existing
        /// key, so a second Init would otherwise fail on its first entry. A rerun also picks up
        /// whatever text CAS.GetLibraryText returns at that time. Each key added below must be
        /// unique within this method for the same reason.
        /// </summary>
        public static void Init()
        {
            dsxQueries.Clear();
            // Starting selection 1 points at the second answer, so the prompt opens on NotYet
            // rather than on entering.
            dsxQueries.Add("ArenaEnter", new DialogueQuery(1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "EnterArena"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_NotYet"), "EndDialogue")));

            // Also opens on the second answer, No, which issues ContinueDialogue rather than
            // ending the dialogue.
            dsxQueries.Add("TakeFirstQuest", new DialogueQuery(1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "FirstQuestAccepted"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            // Index 0 opens on the first answer, Sure in this case.
            dsxQueries.Add("CompeteInArena", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "CompeteInArena"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("PlaceCarrots", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlaceCarrots"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            // The four slime prompts differ only in key and command, and each accept command
            // repeats its key; for example, PlaceSlime_Blue issues command PlaceSlime_Blue.
            dsxQueries.Add("PlaceSlime_Green", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlaceSlime_Green"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("PlaceSlime_Blue", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlaceSlime_Blue"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("PlaceSlime_Red", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlaceSlime_Red"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("PlaceSlime_Orange", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlaceSlime_Orange"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("UseFertilizer", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "UseFertilizer"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            // Key and command differ here: GiveBoneToKobe issues GiveKobeBone, so a command cannot
            // be assumed to equal its prompt key.
            dsxQueries.Add("GiveBoneToKobe", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "GiveKobeBone"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // The Sure answer issues GetFish, not a command named after the key.
            dsxQueries.Add("WannaFish", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "GetFish"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            // The first entry built with the three-argument constructor: bShowMoney is true and
            // the selection is 0.
            dsxQueries.Add("WannaPlayBow", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlayBow"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("RogueBetAccept", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_TakeBet"), "TakeBet"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_ChickenOut"), "EndDialogue")));

            // Opens on index 1, KeepQuest, so the starting pick ends the dialogue rather than
            // cancelling.
            dsxQueries.Add("CancelQuest", new DialogueQuery(1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_CancelQuest"), "CancelQuest"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_KeepQuest"), "EndDialogue")));

            dsxQueries.Add("RogueKill", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "KillRogue"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // Both answers carry AM-prefixed commands, so declining issues AMRepeatQuest instead
            // of ending the dialogue.
            dsxQueries.Add("AMQuestSkip", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMSkipQuest"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMRepeatQuest")));


            dsxQueries.Add("AMGoldConversion", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMGiveGoldForProgress"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMNoGoldForProgress")));

            dsxQueries.Add("AMDojoTrialStart", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMDojoTrialStart"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));


            // AMBuyPetItem, AMExpandPetLimit, AMMoneyInsuranceTrade and AMBuyDragonEgg set
            // bShowMoney; AMLoodEggInsuranceTrade, which sits between them, does not.
            dsxQueries.Add("AMBuyPetItem", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMBuyPetItem"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("AMExpandPetLimit", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMExpandPetLimit"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("AMLoodEggInsuranceTrade", new DialogueQuery(0,                
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMTradeLoodEgg"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            
            dsxQueries.Add("AMMoneyInsuranceTrade", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMBuyInsurance"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("AMBuyDragonEgg", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMBuyDragonEgg"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));


            // AMTakeFishOut and AMPutFishIn are identical apart from key and command.
            dsxQueries.Add("AMTakeFishOut", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMTakeFishOut"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("AMPutFishIn", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMPutFishIn"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // Starting selection -1, the same value a prompt built with the parameterless
            // constructor keeps. The No answer issues AMRestoreTreatsAndCurses rather than
            // EndDialogue.
            dsxQueries.Add("MultiplierQuestCancel", new DialogueQuery(-1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "CancelQuest"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMRestoreTreatsAndCurses")));


            // The three AMBow prompts show money and share AMNoBowUpgrade as their refusal; only
            // the accept command carries the tier number.
            dsxQueries.Add("AMBow01", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMUpgradeBow1"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMNoBowUpgrade")));
            dsxQueries.Add("AMBow02", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMUpgradeBow2"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMNoBowUpgrade")));
            dsxQueries.Add("AMBow03", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "AMUpgradeBow3"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "AMNoBowUpgrade")));

      

            dsxQueries.Add("AMAcceptShadierOffer", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMAcceptShadierOffer"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            
            // The key differs from its accept command, AMTakeQuest.
            dsxQueries.Add("AMOverwriteQuest", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "AMTakeQuest"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));



            // BuyMedicine? here and BuyMedicine! in PurchaseMedicine differ only in their last
            // character and are separate command strings; HealPls is the other branch.
            dsxQueries.Add("MedicineOrHealing", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Medicine"), "BuyMedicine?"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Healing"), "HealPls")));

            // Only this one of the medicine pair sets bShowMoney, and its refusal label is NoWay.
            dsxQueries.Add("PurchaseMedicine", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "BuyMedicine!"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_NoWay"), "EndDialogue")));


            // The three memory-room prompts share the Fight label and differ only in their Memory_
            // command.
            dsxQueries.Add("MemoryRoom_GigaSlime", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Fight"), "Memory_GigaSlime"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("MemoryRoom_Phaseman", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Fight"), "Memory_Phaseman"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("MemoryRoom_Gundam", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Fight"), "Memory_Gundam"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));


            // Both answers issue ContinueDialogue, so the choice changes only the text shown, not
            // the command.
            dsxQueries.Add("DalbedexWannaJoin", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_DalbedexReply01"), "ContinueDialogue"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_DalbedexReply02"), "ContinueDialogue")));

            // The festival prompts from here through TakePhoto all refuse with ContinueDialogue.
            // EndFestivalQuinton accepts with ResetFestival rather than a command named after its
            // key.
            dsxQueries.Add("GoToFestival", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "GoFestival"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("GoStrengthGame", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "GoStrengthGame"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("GoFishingGame", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "GoFishingGame"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("GoRunningGame", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "GoRunningGame"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("ExitFestival", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "ExitFestival"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("EndFestivalQuinton", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "ResetFestival"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            dsxQueries.Add("TakePhoto", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "TakePhoto"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));

            //Marino


            dsxQueries.Add("MarinoPoseA", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Groom"), "MarinoGroom"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Bride"), "MarinoBride"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yeti"), "MarinoYeti"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Chicken"), "MarinoChicken"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            // Like MarinoPoseA, this has five answers. The A variant's last answer ends the
            // dialogue, while this B variant's last answer issues its own MarinoLeave command.
            dsxQueries.Add("MarinoPoseB", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Groom"), "MarinoGroom"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Bride"), "MarinoBride"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yeti"), "MarinoYeti"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Chicken"), "MarinoChicken"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Leave"), "MarinoLeave")));
    

            // Same layout as the Marino pair, with Dalbedex-prefixed commands, and the same A/B
            // difference in the last answer.
            dsxQueries.Add("DalbedexPoseA", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Groom"), "DalbedexGroom"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Bride"), "DalbedexBride"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yeti"), "DalbedexYeti"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Chicken"), "DalbedexChicken"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("DalbedexPoseB", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Groom"), "DalbedexGroom"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Bride"), "DalbedexBride"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yeti"), "DalbedexYeti"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Chicken"), "DalbedexChicken"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Leave"), "DalbedexLeave")));


            // Opens on index 1, DontPay, and shows money.
            dsxQueries.Add("PayBelmontForKat", new DialogueQuery(1, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Pay"), "PayBelmont"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_DontPay"), "ContinueDialogue")));

            dsxQueries.Add("HavingFun", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "HasFun"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoHasFun")));

            dsxQueries.Add("KickFromHouse", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "KickGuests"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("ArchieBuy", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "BuyArchie"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // TelepadBuy, FertilizerBuy and BuyDesertRose show money and start at -1, which is not
            // an index of either answer.
            dsxQueries.Add("TelepadBuy", new DialogueQuery(-1, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_IBuyIt"), "BuyTelepad"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_OkBye"), "EndDialogue")));

            dsxQueries.Add("FertilizerBuy", new DialogueQuery(-1, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "BuyFertilizer"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoBuyFertilizer")));

            dsxQueries.Add("BuyDesertRose", new DialogueQuery(-1, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "BuyDesertRose"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_DontPay"), "NoBuyDesertRose")));

            // Passing false explicitly gives the same result as the two-argument constructor,
            // since bShowMoney defaults to false. There are three answers, each with its own
            // command.
            dsxQueries.Add("MorganPassword", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_PasswordChoiceA"), "MorganPasswordA"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_PasswordChoiceB"), "MorganPasswordB"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_PasswordChoiceC"), "MorganPasswordC")));
            dsxQueries.Add("ConfirmIceCream", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "BuyIceCream"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoBuyIceCream")));

            dsxQueries.Add("LeaveForGhostShip", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "LeaveForGhostShip"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            // ReadAsk and Continue are identical apart from the key: Yes continues the dialogue
            // and No ends it.
            dsxQueries.Add("GhostShipJournal_ReadAsk", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "ContinueDialogue"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
            dsxQueries.Add("GhostShipJournal_Continue", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "ContinueDialogue"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // Reuses UpgradeBow1 and NoUpgradeBow1, the same commands as BowUpgrade1 further down,
            // but without bShowMoney.
            dsxQueries.Add("GhostShipJournal_Cpt1", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "UpgradeBow1"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoUpgradeBow1")));

            
            #region Snowman Mini-game
            

            // Both yes/no sign prompts start at -1, and each answer has its own command.
            dsxQueries.Add("Fanny_LikeSign", new DialogueQuery(-1, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "FannyLikeSign"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "FannyDislikeSign")));

            dsxQueries.Add("Fanny_ChangeSign", new DialogueQuery(-1, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "FannyChangeSign"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "FannyDontChangeSign")));

            // Each ChangeTo prompt lists the three signs other than the one named in its key, in
            // the order Heart, Sun, Flower, Skull, followed by Nevermind as the fourth answer in
            // all four prompts.
            dsxQueries.Add("Fanny_ChangeTo_FromHeart", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sun"), "FannyChangeSign_Sun"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Flower"), "FannyChangeSign_Flower"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Skull"), "FannyChangeSign_Skull"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Nevermind"), "FannyChangeSign_Nevermind")));

            dsxQueries.Add("Fanny_ChangeTo_FromSun", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Heart"), "FannyChangeSign_Heart"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Flower"), "FannyChangeSign_Flower"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Skull"), "FannyChangeSign_Skull"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Nevermind"), "FannyChangeSign_Nevermind")));

            dsxQueries.Add("Fanny_ChangeTo_FromFlower", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Heart"), "FannyChangeSign_Heart"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sun"), "FannyChangeSign_Sun"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Skull"), "FannyChangeSign_Skull"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Nevermind"), "FannyChangeSign_Nevermind")));

            dsxQueries.Add("Fanny_ChangeTo_FromSkull", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Heart"), "FannyChangeSign_Heart"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sun"), "FannyChangeSign_Sun"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Flower"), "FannyChangeSign_Flower"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Nevermind"), "FannyChangeSign_Nevermind")));

            #endregion Snowman Mini-game

            dsxQueries.Add("KnowPennsBooks", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "KnowPennsBooks"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoKnowPennsBooks")));
            // Three answers with no refusal option, starting at -1.
            dsxQueries.Add("PennEnding", new DialogueQuery(-1, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Duty"), "PennBook_Duty"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Love"), "PennBook_Love"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Power"), "PennBook_Power")));

            // Opens on index 1, No.
            dsxQueries.Add("HarvestFromPot", new DialogueQuery(1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "HarvestFromPot"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoHarvestFromPot")));

            dsxQueries.Add("TakeLibraryBook", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "TakeLibraryBook"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            // The digit labels are literal strings and are not passed through CAS.GetLibraryText.
            // Four digits plus Leave make five answers, at indexes 0 to 4.
            dsxQueries.Add("PineOfficeKeypad", new DialogueQuery(0, false, 
                new Answer("1", "PineOfficeKey1"),
                new Answer("2", "PineOfficeKey2"),
                new Answer("3", "PineOfficeKey3"),
                new Answer("4", "PineOfficeKey4"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Leave"), "PineOfficeKeyLeave")));

            dsxQueries.Add("TannieCourseWarp", new DialogueQuery(0, false, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "TannieCourseWarp"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));

            dsxQueries.Add("StartQuamerelGame", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "StartQuamerelGame"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "ContinueDialogue")));


            // AreYouDeaf maps Yes to PlayerCanHearSounds, while in AreYouReallyDeaf it is the No
            // answer that does, so the two prompts reverse which answer leads to that command.
            dsxQueries.Add("AreYouDeaf", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlayerCanHearSounds"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "PlayerIsDeaf")));
            dsxQueries.Add("AreYouReallyDeaf", new DialogueQuery(0, false,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "PlayerIsSeriouslyDeaf"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "PlayerCanHearSounds")));


            dsxQueries.Add("WannaBuyHouse", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_BuyIt"), "BuyHouse"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoBuyHouse")));
            // PlaceWeapon and TakeWeapon are built the same way and issue the same YesWeaponStand
            // and NoWeaponStand commands, so only the key tells them apart.
            dsxQueries.Add("PlaceWeapon", new DialogueQuery(0,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "YesWeaponStand"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoWeaponStand")));
            dsxQueries.Add("TakeWeapon", new DialogueQuery(0, 
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "YesWeaponStand"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoWeaponStand")));
            // Unlike AMBow01 to AMBow03, each tier here has its own refusal command, NoUpgradeBow1
            // to NoUpgradeBow3.
            dsxQueries.Add("BowUpgrade1", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "UpgradeBow1"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoUpgradeBow1")));
            dsxQueries.Add("BowUpgrade2", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "UpgradeBow2"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoUpgradeBow2")));
            dsxQueries.Add("BowUpgrade3", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "UpgradeBow3"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "NoUpgradeBow3")));

            // The accept answer issues ClientBuyFlask2.
            dsxQueries.Add("BuySecondFlask", new DialogueQuery(0, true,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Sure"), "ClientBuyFlask2"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));


            // Three answers, starting at -1.
            dsxQueries.Add("SetReplayPrivacy", new DialogueQuery(-1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Public"), "PublicReplay"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Friends"), "FriendsReplay"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Private"), "PrivateReplay")));
        
            // Starts at -1, like MultiplierQuestCancel.
            dsxQueries.Add("SkipQuest", new DialogueQuery(-1,
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_Yes"), "SkipQuest"),
                new Answer(CAS.GetLibraryText("NoticesAndTips", "Query_Answer_No"), "EndDialogue")));
        }

        /// <summary>
        /// Leaves iBaseSelection at -1 and bShowMoney false. Nothing in this class calls this
        /// overload, because every construction here passes a selection.
        /// </summary>
        public DialogueQuery(params Answer[] answers)
        {
            // An empty answers array leaves lxAnswers empty, and a null array throws at
            // answers.Length.
            for (int x = 0; x < answers.Length; x++)
            {
                lxAnswers.Add(answers[x]);
            }
        }

        /// <summary>
        /// Stores the selection only as the base value; the public iSelection field stays -1 until
        /// Reset, which GetQuery always calls.
        /// </summary>
        public DialogueQuery(int iSelection, params Answer[] answers)
        {
            this.iBaseSelection = iSelection;
            for (int x = 0; x < answers.Length; x++)
            {
                lxAnswers.Add(answers[x]);
            }
        }

        /// <summary>
        /// Same as the previous overload plus the money flag, which Init passes as true or false
        /// explicitly.
        /// </summary>
        public DialogueQuery(int iSelection, bool bShowMoney, params Answer[] answers)
        {
            this.bShowMoney = bShowMoney;
            this.iBaseSelection = iSelection;
            for (int x = 0; x < answers.Length; x++)
            {
                lxAnswers.Add(answers[x]);
            }
        }

        /// <summary>
        /// Each call advances the counter once. Values 1 to 19 climb by one and stop at 20,
        /// negative values keep falling with no floor, and 0 or values of 20 and above are left
        /// alone. Example: starting at 1, nineteen calls reach 20 and later calls keep it there;
        /// starting at -1, each call subtracts one more.
        /// </summary>
        public void Update()
        {
            if (iCounter > 0 && iCounter < 20)
                iCounter++;
            // The ranges of the two checks do not overlap, so at most one branch applies per call.
            if (iCounter < 0)
                iCounter--;
        }

        /// <summary>
        /// Restores the starting state. Because stored prompts are shared, this also clears
        /// whatever the previous user left in iSelection and iCounter. It returns this so GetQuery
        /// can reset and return in one expression.
        /// </summary>
        public DialogueQuery Reset()
        {
            iCounter = 0;
            iSelection = iBaseSelection;
            return this;
        }
    }
}
