/*
 * Tracks a character's quests: the ones in progress, the ones finished, and how game events move
 * their objectives forward. Gameplay code reports events (zone entered, enemy killed, item gained
 * or lost, special condition, generic counter) through the UpdateCheck methods. Each of those
 * scans the current objective group of the active quests and updates counters and finished flags.
 * It then calls CheckForCompleteSet, which takes required items, advances to the next group and
 * runs completion bookkeeping after the last one. In multiplayer, clients report inventory amounts
 * and non-client roles sum per-player amounts and broadcast counts. InstaFinishQuest and SkipQuest
 * complete quests directly, and SkipQuest also sets story state per quest ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NetworkHelperInterface;

namespace Quests
{
    /// <summary>
    /// Used to store currently active ad inactive Quests
    /// </summary>
    public class QuestLog
    {
        /// <summary>
        /// Quests in progress, in the order they were added. Every UpdateCheck method walks this
        /// list front to back, so when two quests share a matching objective the earlier one is
        /// handled first. AddQuest refuses a second entry with an ID already present, and
        /// FindActiveQuestByEnum returns the first entry with a given ID.
        /// </summary>
        public List<Quest> lxActiveQuests = new List<Quest>();
        /// <summary>
        /// Finished quests kept for lookup by FindCompletedQuestByEnum. Within this class only
        /// SkipQuest appends to it; CheckForCompleteSet and InstaFinishQuest leave the quest object
        /// in whatever list it already sits in.
        /// </summary>
        public List<Quest> lxCompletedQuests = new List<Quest>();

        /// <summary>
        /// IDs of quests already finished with this character. This class only reads it: when a
        /// quest completes, membership decides the bAlreadyCompleted value handed to the player's
        /// GUI state, so a repeated completion can be told apart from a first one.
        /// </summary>
        public HashSet<QuestCodex.QuestID> henQuestsCompletedOnThisCharacter = new HashSet<QuestCodex.QuestID>();

        /// <summary>
        /// Used to add a Quest to the QuestLog.
        /// </summary>
        /// <param name="xQuest">The quest itself</param>
        /// <returns>Quest objective added successfully</returns>
        public bool AddQuest(Quest xQuest)
        {
            // Duplicates are detected by quest ID, not by object identity: a fresh instance of a
            // quest whose ID is already active is refused, and false comes back without any change
            // to the log or any network traffic.
            if (this.FindActiveQuestByEnum(xQuest.enQuestID) != null) //Quest already added
            {
                return false;
            }

            // The quest joins the list before CheckForCompleteSet runs. A quest whose first group
            // is already satisfied advances at once, and possibly through several groups, because
            // CheckForCompleteSet recurses into each newly current group.
            this.lxActiveQuests.Add(xQuest);
            //Check quest for completion.
            this.CheckForCompleteSet(xQuest);

            //Request data for quest objectives
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // A client does not total item-ownership objectives itself. So for each OwnItems
                // objective it sends its current inventory amount, and the non-client side can
                // fold that into the per-player amounts it sums. The objective's position in
                // lxObjectives, cast to a byte, identifies it on the wire.
                for (int j = 0; j < xQuest.lxObjectives.Count; j++)
                {
                    // Only OwnItems objectives depend on what is already in the inventory;
                    // FindItems objectives are counted from later pickups in
                    // UpdateCheck_ItemObtained, and only off the client.
                    if (xQuest.lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.OwnItems)
                    {
                        this.UpdateCheck_ItemCountChanged_Client(((Objective_OwnItems)xQuest.lxObjectives[j]).enTypeToGet, xQuest.enQuestID, (byte)j);
                    }
                }
            }


            // True only says the quest was new and is now active; it does not report whether
            // CheckForCompleteSet advanced or finished it.
            return true;
        }

        /// <summary>
        /// Use this to find currently active quest
        /// </summary>
        /// <param name="enID">ID of Quest</param>
        /// <returns>The Quest that was being searched.</returns>
        public Quest FindActiveQuestByEnum(QuestCodex.QuestID enID)
        {
            // Linear scan by ID over the active list; the first match wins, and it is the only
            // match as long as quests enter through AddQuest.
            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                if (this.lxActiveQuests[i].enQuestID == enID)
                {
                    return this.lxActiveQuests[i];
                }
            }

            // Null means no active quest has this ID. CheckForCompleteSet and
            // UpdateCheck_RecountItemObjectiveAsNonClient treat null as nothing to do, while many
            // SkipQuest branches need the quest to be present.
            return null;
        }

        /// <summary>
        /// Use this to find an already completed quest
        /// </summary>
        /// <param name="enID">ID of Quest</param>
        /// <returns>The Quest that was being searched.</returns>
        public Quest FindCompletedQuestByEnum(QuestCodex.QuestID enID)
        {
            // Same first-match linear scan as FindActiveQuestByEnum, but over lxCompletedQuests;
            // null when no completed entry has the ID.
            for (int i = 0; i < this.lxCompletedQuests.Count; i++)
            {
                if (this.lxCompletedQuests[i].enQuestID == enID)
                {
                    return this.lxCompletedQuests[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Call this function when the player arrives in a new zone.
        /// </summary>
        /// <param name="enZone">What new zone was that?</param>
        public void UpdateCheck_PlaceVisited(Level.ZoneEnum enZone)
        {
            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                // A finished last objective marks a quest with nothing left to progress; reaching
                // such a quest in the list ends this method's scan.
                if (this.lxActiveQuests[i].lxObjectives[this.lxActiveQuests[i].lxObjectives.Count - 1].bFinished)
                {
                    return; //Already done (?)
                }

                // Exclusive end index of the current objective group: its start plus the group's
                // size from liObjectiveGroups. For example, a start of 2 and a group size of 3
                // give 5, so objectives 2, 3 and 4 are checked. Objectives of later groups stay
                // out of reach until CheckForCompleteSet raises byCurrentObjectiveGroup.
                int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);
                for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                {
                    // Finished objectives are skipped so a revisit cannot trigger completion
                    // twice; the type test guards the cast below, since one objective list mixes
                    // several objective kinds.
                    if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                        this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.VisitPlace)
                    {
                        Objective_VisitPlace xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_VisitPlace;

                        // Only an exact zone match counts; there is no wildcard zone, unlike the
                        // Null enemy type accepted in UpdateCheck_EnemyKilled.
                        if (xObjective.enZone == enZone)
                        {
                            // Zeroing iJustUpdated marks the objective as freshly changed; the
                            // other progress paths in this class zero it along with their changes.
                            xObjective.iJustUpdated = 0;

                            xObjective.bFinished = true;
                            // Checking right after each finished objective lets a single visit
                            // close the whole group and move the quest on to its next group, or
                            // finish it.
                            this.CheckForCompleteSet(this.lxActiveQuests[i]);
                            // The HUD is told after CheckForCompleteSet, so it picks up the quest
                            // including any group advance made by that call.
                            Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Call this when the player has killed an enemy
        /// </summary>
        /// <param name="enType">Which enemy is that?</param>
        public void UpdateCheck_EnemyKilled(EnemyCodex.EnemyTypes enType)
        {
            // Same scan shape as UpdateCheck_PlaceVisited: a quest with a finished last objective
            // ends the scan, otherwise the current group is searched.
            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                if (this.lxActiveQuests[i].lxObjectives[(this.lxActiveQuests[i].lxObjectives.Count - 1)].bFinished)
                {
                    return; //Already done (?)
                }

                // Window over the current group only, computed as in UpdateCheck_PlaceVisited.
                int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);
                for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                {
                    if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                        this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.KillEnemies)
                    {
                        Objective_KillEnemies xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_KillEnemies;

                        // EnemyCodex.EnemyTypes.Null on the objective acts as a wildcard, so any
                        // kill counts toward it.
                        if (xObjective.enTypeToKill == enType || xObjective.enTypeToKill == EnemyCodex.EnemyTypes.Null)
                        {
                            // liAlterableValues[0] is the running kill count and
                            // liAlterableValues[1] the target; each reported kill adds exactly
                            // one.
                            xObjective.liAlterableValues[0] += 1;
                            xObjective.iJustUpdated = 0;

                            // Only a server broadcasts the new count, so connected clients see
                            // progress they did not compute themselves; other roles just keep
                            // their local increment.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                Game1 theGame = Program.GetTheGame();
                                OutMessage xMessage = theGame._Network_CreateMessage();
                                // Packet layout used by every progress message in this class:
                                // header byte, quest ID as UInt16, data type byte 0, objective
                                // index byte, number of answer indicators (0), number of float
                                // values (1), then the value as a float. Any reader has to consume
                                // the fields in exactly this order.
                                xMessage.Write((byte)80);
                                //Quest ID
                                xMessage.Write((UInt16)this.lxActiveQuests[i].enQuestID);
                                //Data Type
                                xMessage.Write((byte)0);
                                //Objective ID
                                xMessage.Write((byte)j);
                                //Amount of Answer Indicators in Packet
                                xMessage.Write((byte)0);
                                //Amount of Float32 values in Packet
                                xMessage.Write((byte)1);
                                // The count travels as a 32-bit float although it is stored as an
                                // integer, matching the single float value announced by the
                                // preceding field.
                                xMessage.Write((float)this.lxActiveQuests[i].lxObjectives[j].liAlterableValues[0]);

                                // This overload takes no target view, unlike the per-player sends
                                // in UpdateCheck_ItemCountChanged_Server. Lidgren's
                                // ReliableOrdered delivery resends lost packets and keeps them in
                                // order within their channel, so successive counts arrive in
                                // sequence.
                                theGame._Network_SendMessage(xMessage, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);

                            }

                            // Greater-or-equal rather than equality, so the objective still
                            // finishes if the count ever passes the target; unlike FindItems, the
                            // kill count is not clamped back to the target.
                            if (xObjective.liAlterableValues[0] >= xObjective.liAlterableValues[1])
                            {
                                xObjective.bFinished = true;
                                this.CheckForCompleteSet(this.lxActiveQuests[i]);
                                Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Call this when the player picks up an item
        /// </summary>
        /// <param name="enType">Which item is that?</param>
        /// <param name="iAmount">How many did you get?</param>
        public void UpdateCheck_ItemObtained(ItemCodex.ItemTypes enType, UInt16 iAmount)
        {
            // Fetched once for the OwnItems branch below, which needs the local player's
            // connection identifier and inventory.
            Game1 theGame = Program.GetTheGame();

            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                // Quests already past their last objective group are skipped, because indexing
                // liObjectiveGroups with byCurrentObjectiveGroup would then run past the end.
                if (this.lxActiveQuests[i].byCurrentObjectiveGroup < this.lxActiveQuests[i].liObjectiveGroups.Count)
                {
                    // End of the current group's window, computed once before either pass, as in
                    // UpdateCheck_PlaceVisited.
                    int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);

                    // Becomes true only when a FindItems objective let CheckForCompleteSet finish
                    // the entire quest, since that method returns true only for the last group.
                    bool bFinished = false; //Since it could fail to update if we don't do this
                    // Clients never count FindItems progress locally; they get the non-client
                    // count through the packets that UpdateCheck_ItemCountChanged_Server sends.
                    if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) //FindItems only for non-Client Roles
                    {
                        for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                        {
                            if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                                this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.FindItems)
                            {
                                Objective_FindItems xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_FindItems;

                                // Only an objective asking for exactly this item type is moved;
                                // pickups of other types leave it alone.
                                if (xObjective.enTypeToGet == enType)
                                {
                                    // The picked-up amount is added whole, so a stack of 5 moves
                                    // the count by 5. The quest's update timer and the objective's
                                    // iJustUpdated are both reset to mark fresh progress.
                                    xObjective.liAlterableValues[0] += iAmount;
                                    this.lxActiveQuests[i].iQuestUpdateTimer = 0;
                                    xObjective.iJustUpdated = 0;
                                    // Reaching the target clamps the stored count to it. With a
                                    // target of 10, a count of 8 plus a pickup of 5 gives 13 and
                                    // is stored as 10, so the sent and shown count never exceeds
                                    // the target.
                                    if (xObjective.liAlterableValues[0] >= xObjective.liAlterableValues[1])
                                    {
                                        xObjective.bFinished = true;
                                        xObjective.liAlterableValues[0] = xObjective.liAlterableValues[1];
                                    }

                                    //InformClient
                                    this.UpdateCheck_ItemCountChanged_Server(xObjective, this.lxActiveQuests[i].enQuestID, (byte)j);

                                    // The clients have already been sent the clamped count before
                                    // this completion check runs. The test is repeated because the
                                    // finished state from the first test is not kept in a
                                    // variable.
                                    if (xObjective.liAlterableValues[0] >= xObjective.liAlterableValues[1])
                                    {
                                        // Stores whether the whole quest ended, not merely whether
                                        // the current group closed.
                                        bFinished = this.CheckForCompleteSet(this.lxActiveQuests[i]);
                                        Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);
                                    }
                                }
                            }
                        }
                    }

                    // After a quest has ended this way, its group index equals the number of
                    // groups, so the OwnItems scan over the old window is not attempted for it.
                    if (!bFinished) //If it was finished this way, skip the rest
                    {

                        for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                        {
                            if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                                this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.OwnItems)
                            {
                                Objective_OwnItems xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_OwnItems;

                                // Only objectives for the item type just obtained are
                                // re-evaluated.
                                if (xObjective.enTypeToGet == enType)
                                {

                                    // A client cannot total the amounts of all players, so it
                                    // sends its own inventory count and leaves the objective
                                    // untouched. Non-client recounting and broadcasting then bring
                                    // the total back to it.
                                    if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                                    {
                                        this.UpdateCheck_ItemCountChanged_Client(enType, this.lxActiveQuests[i].enQuestID, (byte)j);
                                        //Handle this in Client specific code
                                    }
                                    else
                                    {
                                        // The local player's full inventory amount is stored, not
                                        // the pickup size, under its connection identifier in
                                        // diiAmountPerView. The value replaces any earlier one for
                                        // that key, so repeated pickups are never counted twice.
                                        xObjective.diiAmountPerView[theGame.xLocalPlayer.iConnectionIdentifier] = (UInt16)(theGame.xLocalPlayer.xInventory.GetAmount(enType));
                                        this.lxActiveQuests[i].iQuestUpdateTimer = 0;
                                        xObjective.iJustUpdated = 0;
                                        // The recount sums every stored per-player amount, then
                                        // finishes or re-opens the objective. It may run
                                        // CheckForCompleteSet itself, and on a server it
                                        // broadcasts the total.
                                        this.UpdateCheck_RecountItemObjectiveAsNonClient(xObjective, this.lxActiveQuests[i].enQuestID, (byte)j);

                                        // Read after the recount, which clamps the count to the
                                        // target once the summed amount reaches it.
                                        if (xObjective.liAlterableValues[0] >= xObjective.liAlterableValues[1])
                                        {
                                            // The recount may already have pushed the quest past
                                            // its last group; this guard stops CheckForCompleteSet
                                            // from indexing beyond liObjectiveGroups in that case.
                                            // Otherwise the call checks whichever group is now
                                            // current, which returns false unless that group is
                                            // already done.
                                            if (this.lxActiveQuests[i].byCurrentObjectiveGroup < this.lxActiveQuests[i].liObjectiveGroups.Count)
                                                this.CheckForCompleteSet(this.lxActiveQuests[i]);
                                            Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Re-evaluates OwnItems objectives after items of the given type leave the inventory.
        /// Unlike the pickup path, finished objectives in the current group are not skipped, so a
        /// drop below the target turns a finished objective back into an unfinished one during the
        /// recount.
        /// </summary>
        public void UpdateCheck_ItemLost(ItemCodex.ItemTypes enType)
        {
            Game1 theGame = Program.GetTheGame();

            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                // Quests past their last group have no current group to scan, the same guard as in
                // UpdateCheck_ItemObtained.
                if (this.lxActiveQuests[i].byCurrentObjectiveGroup >= this.lxActiveQuests[i].liObjectiveGroups.Count)
                {
                    continue;
                }
                // Window over the current group only; objectives of completed groups no longer
                // react to losses.
                int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);
                for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                {
                    // Only OwnItems objectives react to losses; FindItems progress counts what was
                    // gathered and is never reduced here.
                    if (this.lxActiveQuests[i].lxObjectives[j].enObjectiveType ==
                        QuestObjective.ObjectiveTypes.OwnItems)
                    {
                        Objective_OwnItems xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_OwnItems;

                        if (xObjective.enTypeToGet == enType)
                        {
                            SoG.Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(enType);
                            // Clients report their new amount and wait for the recounted total;
                            // other roles store the amount and recount locally.
                            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                            {
                                this.UpdateCheck_ItemCountChanged_Client(enType, this.lxActiveQuests[i].enQuestID, (byte)j);
                                //Handle this in Client specific code
                            }
                            else
                            {
                                // Stores the amount left after the loss, which may be zero. The
                                // key stays in diiAmountPerView, so this player still takes part
                                // in the share-based removal in CheckForCompleteSet.
                                xObjective.diiAmountPerView[theGame.xLocalPlayer.iConnectionIdentifier] = (UInt16)(theGame.xLocalPlayer.xInventory.GetAmount(enType));
                                this.lxActiveQuests[i].iQuestUpdateTimer = 0;
                                xObjective.iJustUpdated = 0;
                                // No separate completion call follows here; if the total is still
                                // at or above the target, the recount runs CheckForCompleteSet
                                // itself.
                                this.UpdateCheck_RecountItemObjectiveAsNonClient(xObjective, this.lxActiveQuests[i].enQuestID, (byte)j);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the local player's current inventory amount of an item as progress for one
        /// objective, using the packet layout described in UpdateCheck_EnemyKilled. It does nothing
        /// unless the role is Client.
        /// </summary>
        public void UpdateCheck_ItemCountChanged_Client(ItemCodex.ItemTypes enType, QuestCodex.QuestID enQuestID, byte byObjectiveID)
        {
            Game1 theGame = Program.GetTheGame();

            // The role test lets shared code paths call this on any machine; only a client
            // actually sends.
            if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            byte byMessageID = 80;
            // The full amount held is sent rather than the change since the last report; the
            // inventory result is narrowed to UInt16.
            UInt16 iItemAmount = (UInt16)theGame.xLocalPlayer.xInventory.GetAmount(enType);

            OutMessage xMessage = theGame._Network_CreateMessage();
            xMessage.Write(byMessageID);
            //Quest ID
            xMessage.Write((UInt16)enQuestID);
            //Data Type
            xMessage.Write((byte)0);

            //Objective ID
            xMessage.Write(byObjectiveID);
            //Amount of Answer Indicators in Packet
            xMessage.Write((byte)0);
            //Amount of Float32 values in Packet
            xMessage.Write((byte)1);
            // The amount is written as a float, matching the one float value declared just before
            // it.
            xMessage.Write((float)iItemAmount);

            // No target view is given, so this goes through the general send overload on the same
            // channel and delivery method as the kill counts.
            theGame._Network_SendMessage(xMessage, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Sends a FindItems objective's current count to every other connected player, one message
        /// per player. It does nothing unless the role is Server, so single-player and client
        /// callers can call it freely.
        /// </summary>
        public void UpdateCheck_ItemCountChanged_Server(Objective_FindItems xObjective, QuestCodex.QuestID enQuestID, byte byObjectiveID)
        {
            Game1 theGame = Program.GetTheGame();

            if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return;
            }

            // dixPlayers includes the local player, who already holds the value, so that view is
            // excluded by reference comparison.
            foreach (PlayerView xView in theGame.dixPlayers.Values)
            {
                if (xView != theGame.xLocalPlayer)
                {
                    byte byMessageID = 80;

                    OutMessage xMessage = theGame._Network_CreateMessage();
                    xMessage.Write(byMessageID);
                    //Quest ID
                    xMessage.Write((UInt16)enQuestID);
                    //Data Type
                    xMessage.Write((byte)0);

                    //Objective ID
                    xMessage.Write(byObjectiveID);
                    //Amount of Answer Indicators in Packet
                    xMessage.Write((byte)0);
                    //Amount of Float32 values in Packet
                    xMessage.Write((byte)1);
                    // The stored count is sent as it stands when called; from
                    // UpdateCheck_ItemObtained that is after the clamp to the target.
                    xMessage.Write((float)xObjective.liAlterableValues[0]);

                    // A new message is created for each recipient and sent to that view alone, on
                    // the same channel and delivery method as the other progress messages.
                    theGame._Network_SendMessage(xMessage, xView, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Same broadcast for OwnItems objectives. C# picks between the two overloads by the static
        /// type of the objective argument, so calls made from
        /// UpdateCheck_RecountItemObjectiveAsNonClient land here.
        /// </summary>
        public void UpdateCheck_ItemCountChanged_Server(Objective_OwnItems xObjective, QuestCodex.QuestID enQuestID, byte byObjectiveID)
        {
            Game1 theGame = Program.GetTheGame();

            if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return;
            }

            foreach (PlayerView xView in theGame.dixPlayers.Values)
            {
                if (xView != theGame.xLocalPlayer)
                {
                    byte byMessageID = 80;

                    OutMessage xMessage = theGame._Network_CreateMessage();
                    xMessage.Write(byMessageID);
                    //Quest ID
                    xMessage.Write((UInt16)enQuestID);
                    //Data Type
                    xMessage.Write((byte)0);

                    //Objective ID
                    xMessage.Write(byObjectiveID);
                    //Amount of Answer Indicators in Packet
                    xMessage.Write((byte)0);
                    //Amount of Float32 values in Packet
                    xMessage.Write((byte)1);
                    // For OwnItems this is the total across all players as set by the recount, not
                    // any single player's amount.
                    xMessage.Write((float)xObjective.liAlterableValues[0]);

                    theGame._Network_SendMessage(xMessage, xView, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Recomputes an OwnItems objective from the per-player amounts in diiAmountPerView. The
        /// objective is finished when the sum reaches the target and re-opened otherwise, and a
        /// server broadcasts the result. Within this class it is called from the non-client
        /// branches after the local amount changes.
        /// </summary>
        public void UpdateCheck_RecountItemObjectiveAsNonClient(Objective_OwnItems xObjective, QuestCodex.QuestID enQuestID, byte byObjectiveID)
        {
            //Check Validity
            Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuestID);
            // The quest is looked up in the local player's quest log, which need not be this
            // instance; progress for a quest not active there is dropped.
            if (xQuest == null)
            {
                return;
            }
            int StartOfCurrentGroup = xQuest.GetStartOfCurrentGroup();
            // Objectives of an already completed group are ignored: with the current group
            // starting at index 3, an update for objective 1 returns here. Indices of later groups
            // are not rejected by this test.
            if (byObjectiveID < StartOfCurrentGroup)
            {
                return;
            }

            //Check
            UInt16 iTotalAmount = 0;
            // Every stored amount counts, including entries for players who may since have left
            // dixPlayers; the running sum is kept as a UInt16.
            foreach (UInt16 Amount in xObjective.diiAmountPerView.Values)
            {
                iTotalAmount += Amount;
            }

            // Example: target 10 with stored amounts 6 and 5 sums to 11, so the count is set to 10
            // and the objective finishes. Amounts 6 and 3 sum to 9, so the count becomes 9 and the
            // objective is marked unfinished, even if it was finished before.
            if (iTotalAmount >= xObjective.liAlterableValues[1])
            {
                xObjective.liAlterableValues[0] = xObjective.liAlterableValues[1];
                xObjective.bFinished = true;
                // CheckForCompleteSet receives the quest found in this log, which may be a
                // different object from the one looked up in the local player's log above; a null
                // result is tolerated there.
                this.CheckForCompleteSet(this.FindActiveQuestByEnum(enQuestID)); //Do this BEFORE the "CheckIfMet"
                Program.game._NPC_CheckForQuests();
                
            }
            else
            {
                // Below the target the count follows the raw sum and the finished flag is cleared,
                // so losing items re-opens the objective while its group is still current.
                xObjective.liAlterableValues[0] = iTotalAmount;
                xObjective.bFinished = false;
            }

            //Send to Client
            {
                SoG.Game1 theGame = SoG.Program.GetTheGame();
                // Only a server forwards the new total to the other players; the called overload
                // repeats the same role test.
                if (theGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.UpdateCheck_ItemCountChanged_Server(xObjective, enQuestID, byObjectiveID);
                }
            }
        }

        /// <summary>
        /// Marks the matching special objective of a current group as finished and reports whether
        /// one was found. With bUpdateInQuest false it only answers whether an open special
        /// objective with this ID is currently reachable, changing nothing. A found objective that
        /// stays blocked by unfinished relied objectives still returns true.
        /// </summary>
        public bool UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID enUniqueID, bool bUpdateInQuest = true)
        {
            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                // As in the other scans, a quest with a finished last objective ends the search,
                // here with false.
                if (this.lxActiveQuests[i].lxObjectives[(this.lxActiveQuests[i].lxObjectives.Count - 1)].bFinished)
                {
                    return false; //Already done (?)
                }

                // Same current-group window as the other UpdateCheck methods, so a special
                // objective in a later group is not found until its group becomes current.
                int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);
                for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                {
                    if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                        this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.Special)
                    {
                        Objective_SpecialObjective xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_SpecialObjective;

                        // The first matching objective in list order decides the outcome. The
                        // method returns right after handling it, so an ID shared by several
                        // active quests affects only the earliest one.
                        if (xObjective.enUniqueID == enUniqueID)
                        {
                            if (bUpdateInQuest)
                            {
                                bool bAbleToFinish = true;
                                // A null axReliedObjectives means no prerequisites. Otherwise
                                // every listed objective must already be finished, and a single
                                // unfinished entry keeps this objective open.
                                if (xObjective.axReliedObjectives != null)
                                {
                                    for (int k = 0; k < xObjective.axReliedObjectives.Length; k++)
                                    {
                                        if (!xObjective.axReliedObjectives[k].bFinished)
                                        {
                                            bAbleToFinish = false;
                                        }
                                    }
                                }
                                // Finishing follows the usual order: mark the objective, then let
                                // CheckForCompleteSet advance or complete the quest.
                                if (bAbleToFinish)
                                {
                                    xObjective.iJustUpdated = 0;

                                    xObjective.bFinished = true;
                                    this.CheckForCompleteSet(this.lxActiveQuests[i]);
                                    // NPC quest checks, the forced timer reset and the HUD refresh
                                    // run only in the InGame state; in any other state only the
                                    // objective and the quest's group progress change.
                                    if (Program.game.xStateMaster.enGameState == StateMaster.GameStates.InGame)
                                    {
                                        Program.GetTheGame()._NPC_CheckForQuests();
                                        this.lxActiveQuests[i].iQuestUpdateTimer = 0; //Force Update!
                                        Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);

                                        
                                    }
                                }
                            }

                            // Reached both when the objective was finished and when it was only
                            // located, so callers cannot tell the two apart from this value.
                            return true; //We found it!
                        }
                    }
                }
            }
            // No open special objective with this ID was found in the current group of any quest
            // scanned.
            return false;
        }

        /// <summary>
        /// Adjusts a counter objective of one specific quest by iChange, where negative values
        /// count down, and finishes it at the target. liAlterableValues[2] holds the counter
        /// identifier matched against byID, [0] the count and [1] the target.
        /// </summary>
        public void UpdateCheck_GenericCounting(QuestCodex.QuestID enQuestID, byte byID, Int16 iChange = 1)
        {
            for (int i = 0; i < this.lxActiveQuests.Count; i++)
            {
                if (this.lxActiveQuests[i].enQuestID == enQuestID)
                {
                    // A quest whose last objective is finished ignores further counting. The
                    // return ends the whole call, which is enough because AddQuest keeps quest IDs
                    // unique in the active list.
                    if (this.lxActiveQuests[i].lxObjectives[(this.lxActiveQuests[i].lxObjectives.Count - 1)].bFinished)
                    {
                        return; //Already done (?)
                    }

                    int iIterateOverObjectives = (this.lxActiveQuests[i].GetStartOfCurrentGroup() + this.lxActiveQuests[i].liObjectiveGroups[this.lxActiveQuests[i].byCurrentObjectiveGroup]);
                    for (int j = this.lxActiveQuests[i].GetStartOfCurrentGroup(); j < iIterateOverObjectives; j++)
                    {
                        if (!this.lxActiveQuests[i].lxObjectives[j].bFinished &&
                            this.lxActiveQuests[i].lxObjectives[j].enObjectiveType == QuestObjective.ObjectiveTypes.GenericCounting)
                        {
                            Objective_GenericCounting xObjective = this.lxActiveQuests[i].lxObjectives[j] as Objective_GenericCounting;

                            // Several counters can share one group; only the one whose identifier
                            // equals byID moves.
                            if (xObjective.liAlterableValues[2] == byID)
                            {
                                // The count is unsigned, so a decrease is applied only when the
                                // count can absorb it. With a count of 2, a change of -3 is
                                // skipped because 2 < 3, while -2 brings it to 0. Positive changes
                                // always pass, since the count is never below zero.
                                if (xObjective.liAlterableValues[0] >= -iChange) //So we can't have -5/5
                                {
                                    // The sum is cast back to ushort before storing; a positive
                                    // change that overshoots is clamped in the next step.
                                    xObjective.liAlterableValues[0] = (ushort)(xObjective.liAlterableValues[0] + iChange);
                                }

                                // Clamped at the target, so a count of 4 against a target of 3 is
                                // stored as 3. iJustUpdated is reset only here on completion, not
                                // on each step of the counter.
                                if (xObjective.liAlterableValues[0] >= xObjective.liAlterableValues[1])
                                {
                                    xObjective.liAlterableValues[0] = xObjective.liAlterableValues[1];
                                    xObjective.iJustUpdated = 0;
                                    xObjective.bFinished = true;
                                    this.CheckForCompleteSet(this.lxActiveQuests[i]);
                                    Program.game.xHUD.SetQuestForUpdate(this.lxActiveQuests[i]);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Internal function for checking if a certain quest stage has completed. Will automatically track next quest in the sequence when called.
        /// </summary>
        /// <param name="xQuest">The Quest to check</param>
        /// <returns>Stage was completed.</returns>
        public bool CheckForCompleteSet(Quest xQuest)
        {
            // Null is tolerated because callers pass FindActiveQuestByEnum results straight
            // through; the answer is then false with nothing changed.
            if (xQuest == null)
            {
                return false;
            }

            // The quest must still have a current group when this is called. Once
            // byCurrentObjectiveGroup has reached the group count, this index runs past
            // liObjectiveGroups; the guards in UpdateCheck_ItemObtained exist for that reason.
            int iIterateOverObjectives = (xQuest.GetStartOfCurrentGroup() + xQuest.liObjectiveGroups[xQuest.byCurrentObjectiveGroup]);
            bool bOnToNextSet = false;
            // Any unfinished objective in the current group ends the check with false before
            // anything is changed.
            for (int i = xQuest.GetStartOfCurrentGroup(); i < iIterateOverObjectives; i++)
            {
                if (!xQuest.lxObjectives[i].bFinished)
                {
                    return false;
                }
            }

            SoG.Game1 theGame = SoG.Program.GetTheGame();

            // Required items are taken only where the role is not Client; a client closing the
            // group removes nothing itself.
            if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) //The client will not do this.
            {
                for (int i = xQuest.GetStartOfCurrentGroup(); i < iIterateOverObjectives; i++)
                {
                    if (xQuest.lxObjectives[i].enObjectiveType == QuestObjective.ObjectiveTypes.FindItems)
                    {
                        Objective_FindItems xObjective = xQuest.lxObjectives[i] as Objective_FindItems;

                        // FindItems objectives give up their counted amount from the local
                        // player's inventory only when bAutoRemoveItemOnCompletion is set; since
                        // that count is clamped on completion, at most the target is removed.
                        if (xObjective.bAutoRemoveItemOnCompletion)
                        {
                            theGame.xLocalPlayer.xInventory.RemoveItem(xObjective.enTypeToGet, xObjective.liAlterableValues[0]);
                        }
                    }
                    else if (xQuest.lxObjectives[i].enObjectiveType == QuestObjective.ObjectiveTypes.OwnItems)
                    {
                        Objective_OwnItems xObjective = xQuest.lxObjectives[i] as Objective_OwnItems;

                        // OwnItems objectives take their items unless bDontRemoveOnComplete is
                        // set. The count is spread over the players listed in diiAmountPerView in
                        // two passes, worked through below.
                        if (!xObjective.bDontRemoveOnComplete)
                        {
                            //Go through and remove equal share for all players
                            {
                                // The amount to take is the objective's count, which the recount
                                // sets to exactly the target once the sum reaches it.
                                UInt16 iAmountLeft = xObjective.liAlterableValues[0];
                                // Equal share per listed player, rounded down by integer division:
                                // a count of 10 over 3 listed players gives 3.
                                UInt16 iEqualShare = (UInt16)(iAmountLeft / xObjective.diiAmountPerView.Count);
                                foreach (KeyValuePair<Int64, UInt16> AmountFor in xObjective.diiAmountPerView)
                                {
                                    // Listed players missing from dixPlayers are skipped, so their
                                    // part of the count falls to the second pass and is taken from
                                    // the others.
                                    if (theGame.dixPlayers.ContainsKey(AmountFor.Key))
                                    {
                                        // First pass: each present player gives the equal share,
                                        // or everything recorded for them if that is less.
                                        // Example: count 10, players recorded with 7 and 3, share
                                        // 5; the first gives 5 and the second 3, leaving 2.
                                        UInt16 iRemovedNow = AmountFor.Value;
                                        if (iRemovedNow > iEqualShare)
                                            iRemovedNow = iEqualShare;
                                        theGame._Item_Remove(xObjective.enTypeToGet, theGame.dixPlayers[AmountFor.Key], iRemovedNow);
                                        iAmountLeft -= iRemovedNow;
                                        //The ones who have a lot, we need to compensate for the ones who have little.
                                    }
                                }

                                //Go again for those who still have some to remove.
                                if (iAmountLeft > 0)
                                {
                                    // Second pass takes the rest from players recorded above the
                                    // share. Continuing the example, the first player's surplus is
                                    // 7 - min(7, 5) = 2, capped by the 2 left, so 2 more are taken
                                    // and the loop stops at 0.
                                    foreach (KeyValuePair<Int64, UInt16> AmountFor in xObjective.diiAmountPerView)
                                    {
                                        if (theGame.dixPlayers.ContainsKey(AmountFor.Key))
                                        {
                                            // Surplus above the share, based on the amount
                                            // recorded when the objective was counted; Math.Min
                                            // keeps the subtraction from going below zero for
                                            // players recorded below the share.
                                            UInt16 iRemovedNow = (UInt16)(AmountFor.Value - Math.Min(AmountFor.Value, iEqualShare));
                                            if (iRemovedNow > iAmountLeft)
                                                iRemovedNow = iAmountLeft;
                                            theGame._Item_Remove(xObjective.enTypeToGet, theGame.dixPlayers[AmountFor.Key], iRemovedNow);
                                            iAmountLeft -= iRemovedNow;
                                            // Stops as soon as the whole count has been taken, so
                                            // later players give nothing extra.
                                            if (iAmountLeft == 0)
                                            {
                                                break; //Finish the job.
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // The group is advanced only after its items were taken, and the quest's update timer
            // is reset.
            xQuest.byCurrentObjectiveGroup++;
            xQuest.iQuestUpdateTimer = 0;
            // Passing the last group means the whole quest is done; the bookkeeping below then
            // runs and no recursion follows, because bOnToNextSet becomes true.
            if (xQuest.byCurrentObjectiveGroup >= xQuest.liObjectiveGroups.Count)
            {
                // Decides whether this completion counts as a repeat for the GUI. In roguelike
                // mode, a quest listed as completed remotely, or any completion during a replay,
                // also counts as a repeat.
                bool bQuestPreviouslyCompleted = henQuestsCompletedOnThisCharacter.Contains(xQuest.enQuestID);

                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    if (Program.game.xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Contains(xQuest.enQuestID)
                        || Program.game.xGameSessionData.xRogueLikeSession.bInReplay) //There's no local, so that class handles that already.
                    {
                        bQuestPreviouslyCompleted = true;
                    }
                }

                // A roguelike client records a first-time completion in lenRemoteCompletedQuests,
                // so completing the same quest again later is treated as a repeat.
                if (!bQuestPreviouslyCompleted && CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game.xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Add(xQuest.enQuestID);
                }
                

                // Marks the quest as finished for the return value and suppresses the recursive
                // check at the end.
                bOnToNextSet = true;

                // A completed quest stops being the HUD's tracked quest.
                if (theGame.xHUD.xTrackedQuest == xQuest) theGame.xHUD.xTrackedQuest = null;

                if (theGame.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    // In roguelike mode, completing inside the RogueLike_NewArcadia zone clears
                    // the world's active quest. Completing anywhere else flags the current run
                    // and, when a replay is being recorded, logs the completion into it.
                    if (theGame.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.RogueLike_NewArcadia)
                    {
                        theGame.xGlobalData.WorldRelevantData.enActiveQuest = QuestCodex.QuestID.None;
                    }
                    else
                    {
                        theGame.xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun = true; //Eg. Skip once completed during run, only
                        // re-complete once you do that again

                        if (SoG.CAS.RecordingReplay != null)
                        {
                            SoG.CAS.RecordingReplay.RecordQuestCompleted();
                        }
                    }
                }

                // The local player's GUI receives the completed quest and, right after, whether it
                // was a repeat.
                theGame.xLocalPlayer.xGUIStuff.SetQuestCompleted(xQuest);
                theGame.xLocalPlayer.xGUIStuff.bAlreadyCompleted = bQuestPreviouslyCompleted;
            }

            // NPC quest indicators are refreshed after every closed group, not only when the whole
            // quest ends.
            Program.GetTheGame()._NPC_QuestIndicatorUpdateByQuest(xQuest);

            // After moving to a non-final group, that group is checked at once, because its
            // objectives may already be finished, for example items already owned. The recursion
            // repeats group by group and ends at the first unfinished group or at the quest's end.
            if (!bOnToNextSet)
            {
                bOnToNextSet = this.CheckForCompleteSet(xQuest);
            }
            // True only when this call, directly or through recursion, closed the last group;
            // closing an earlier group alone returns false.
            return bOnToNextSet;
        }

        /// <summary>
        /// Completes a quest at once regardless of its objectives. It runs the same completion
        /// bookkeeping as the end of CheckForCompleteSet, then takes the items of every item
        /// objective in every group. It does not change byCurrentObjectiveGroup, objective flags,
        /// either quest list or NPC indicators.
        /// </summary>
        public void InstaFinishQuest(Quest xQuest)
        {
            Game1 theGame = Program.game;
            // Repeat detection mirrors CheckForCompleteSet: the per-character set, plus remote
            // completions or replay playback in roguelike mode.
            bool bQuestPreviouslyCompleted = henQuestsCompletedOnThisCharacter.Contains(xQuest.enQuestID);

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (Program.game.xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Contains(xQuest.enQuestID)
                    || Program.game.xGameSessionData.xRogueLikeSession.bInReplay) //There's no local, so that class handles that already.
                {
                    bQuestPreviouslyCompleted = true;
                }

            }

            // A roguelike client records the first completion so later ones count as repeats, as
            // in CheckForCompleteSet.
            if (!bQuestPreviouslyCompleted && CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game.xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Add(xQuest.enQuestID);
            }

            if (theGame.xHUD.xTrackedQuest == xQuest) theGame.xHUD.xTrackedQuest = null;

            // Same roguelike handling as in CheckForCompleteSet: clear the world quest in
            // RogueLike_NewArcadia, otherwise flag the run and record into any replay.
            if (theGame.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                if (theGame.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    theGame.xGlobalData.WorldRelevantData.enActiveQuest = QuestCodex.QuestID.None;
                }
                else
                {
                    theGame.xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun = true; //Eg. Skip once completed during run, only
                    // re-complete once you do that again

                    if (SoG.CAS.RecordingReplay != null)
                    {
                        SoG.CAS.RecordingReplay.RecordQuestCompleted();
                    }
                }
            }

            // Unlike CheckForCompleteSet, the GUI is told about the completion before any items
            // are removed.
            theGame.xLocalPlayer.xGUIStuff.SetQuestCompleted(xQuest);
            theGame.xLocalPlayer.xGUIStuff.bAlreadyCompleted = bQuestPreviouslyCompleted;

            // Item removal again happens only where the role is not Client.
            if (theGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) //The client will not do this.
            {
                // All objectives are walked, not only the current group, so groups never reached
                // also give up items, using whatever counts those objectives hold.
                for (int i = 0; i < xQuest.lxObjectives.Count; i++)
                {
                    if (xQuest.lxObjectives[i].enObjectiveType == QuestObjective.ObjectiveTypes.FindItems)
                    {
                        Objective_FindItems xObjective = xQuest.lxObjectives[i] as Objective_FindItems;

                        if (xObjective.bAutoRemoveItemOnCompletion)
                        {
                            theGame.xLocalPlayer.xInventory.RemoveItem(xObjective.enTypeToGet, xObjective.liAlterableValues[0]);
                        }
                    }
                    else if (xQuest.lxObjectives[i].enObjectiveType == QuestObjective.ObjectiveTypes.OwnItems)
                    {
                        // Every OwnItems objective gives up its count here, with no
                        // bDontRemoveOnComplete test, using the same two-pass split as
                        // CheckForCompleteSet.
                        Objective_OwnItems xObjective = xQuest.lxObjectives[i] as Objective_OwnItems;


                        //Go through and remove equal share for all players
                        {
                            UInt16 iAmountLeft = xObjective.liAlterableValues[0];
                            // With no entries in diiAmountPerView the share is 0 and neither loop
                            // has anything to visit, so nothing is removed.
                            UInt16 iEqualShare = (UInt16)(xObjective.diiAmountPerView.Count == 0 ? 0 : iAmountLeft / xObjective.diiAmountPerView.Count);
                            foreach (KeyValuePair<Int64, UInt16> AmountFor in xObjective.diiAmountPerView)
                            {
                                if (theGame.dixPlayers.ContainsKey(AmountFor.Key))
                                {
                                    UInt16 iRemovedNow = AmountFor.Value;
                                    if (iRemovedNow > iEqualShare)
                                        iRemovedNow = iEqualShare;
                                    theGame._Item_Remove(xObjective.enTypeToGet, theGame.dixPlayers[AmountFor.Key], iRemovedNow);
                                    iAmountLeft -= iRemovedNow;
                                    //The ones who have a lot, we need to compensate for the ones who have little.
                                }
                            }

                            //Go again for those who still have some to remove.
                            if (iAmountLeft > 0)
                            {
                                foreach (KeyValuePair<Int64, UInt16> AmountFor in xObjective.diiAmountPerView)
                                {
                                    if (theGame.dixPlayers.ContainsKey(AmountFor.Key))
                                    {
                                        // Same surplus rule as in CheckForCompleteSet: only
                                        // amounts recorded above the equal share are drawn on in
                                        // the second pass.
                                        UInt16 iRemovedNow = (UInt16)(AmountFor.Value - Math.Min(AmountFor.Value, iEqualShare));
                                        if (iRemovedNow > iAmountLeft)
                                            iRemovedNow = iAmountLeft;
                                        theGame._Item_Remove(xObjective.enTypeToGet, theGame.dixPlayers[AmountFor.Key], iRemovedNow);
                                        iAmountLeft -= iRemovedNow;
                                        if (iAmountLeft == 0)
                                        {
                                            break; //Finish the job.
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Jumps the story past one quest. It sets the flags, items, known enemies and session data
        /// that playing the quest would leave behind, and calls SetToCompleted. In most cases it
        /// also moves the quest from active to completed. All list changes go through the local
        /// player's quest log, which need not be this instance. With bZoneAtEnd true a level switch
        /// is queued; IDs without a case change nothing.
        /// </summary>
        public void SkipQuest(QuestCodex.QuestID enQuest, bool bZoneAtEnd = true)
        {
            // Main-quest cases form one if/else chain; side quests follow in a separate chain
            // further down.
            if (enQuest == QuestCodex.QuestID._MainQuest_FirstVillage_GearUp)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FirstCutscene);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FirstWakingUp);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Bagcutscene);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PillarMountain_FirstJalneLinBattle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_EnterEvergrind);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FirstVillage_GotSwordFromJonathansMom);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FirstVillage_GrampaMoved);
                CAS.Flags.Add(FlagCodex.FlagID._Chest_00001_WoodenShield);
                CAS.Flags.Add(FlagCodex.FlagID._Map_EverelmeVost);
                CAS.Flags.Add(FlagCodex.FlagID._Map_PillarMountains);

                // The starting gear is granted through the normal pickup routine for the local
                // player.
                Program.game._Item_PickUp(SoG.ItemCodex.ItemTypes._OneHanded_WoodenSword, CAS.LocalPlayer, true);
                Program.game._Item_PickUp(SoG.ItemCodex.ItemTypes._TwoHanded_Stick, CAS.LocalPlayer, true);
                Program.game._Item_PickUp(SoG.ItemCodex.ItemTypes._Shield_WoodenShield, CAS.LocalPlayer, true);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Vilya);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Teddy);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Freddy);

                // This case requires the quest to be active: the lookup result is used without a
                // null test.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_FirstVillage_GearUp);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // Without bZoneAtEnd the player stays where they are, which is how nested skips
                // avoid queuing several level switches.
                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.EvergrindArenaReception));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_EvergrindCity_TheCollectorsExam)
            {
                // Marks every stage of the trials as done, so the trial areas treat the exam as
                // already passed.
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_AllComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_BecomeACollector);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_DiggingComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_EnterReception);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_PapaSlimeDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_PuzzleComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Trials_WavesBeforePapaDefeated);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.PapaSlime);

                // Like the first case, this one requires the quest to be active.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_EvergrindCity_TheCollectorsExam);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.CollectorsHQ_MainHall));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple)
            {
                // Map and teleport flags are set before the story flags, unlocking the areas this
                // quest would have opened.
                CAS.Flags.Add(FlagCodex.FlagID._Map_EvergrindSouth);
                CAS.Flags.Add(FlagCodex.FlagID._Map_PumpkinWoods);
                CAS.Flags.Add(FlagCodex.FlagID._Map_FlyingTemple);
                CAS.Flags.Add(FlagCodex.FlagID._Teleport_Evergrind);
                CAS.Flags.Add(FlagCodex.FlagID._Teleport_Pumpkin);
                CAS.Flags.Add(FlagCodex.FlagID._Teleport_FlyingTemple);

                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_GotTheQuestFromQuintus);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_PukeUpTheThang);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_PerfectGuardRoomCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_WalkIntoRightBridgeTrap);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_PhaseShiftObtained);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorA);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorB);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_StartedGeneratorC);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_BrawlBotsWoken);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_EnterPhasemanCutscene);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_LeftBridgeChallengeCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_PeckoInLeftLobbySeen);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_CrystalChallengeCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_TriggerGundam);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_FlyingTemple_TempleCleared);
                CAS.Flags.Add(FlagCodex.FlagID._Key_001_FlyingFortressBulletHell);
                CAS.Flags.Add(FlagCodex.FlagID._Key_002_FlyingFortressMirrorPuzzle);

                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.GundamMain);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Marino);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.PhaseMan);


                // Also requires the quest to be active. It is completed, but its last objective is
                // reopened, and it is neither added to nor removed from either list, so it stays
                // active with its final step open.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SkyTemple_GetToSkyTemple);

                xQuest.SetToCompleted();
                xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;

                // The key item is granted, and the teleport plate count zeroed, before the nested
                // skips below run.
                Program.game._Item_PickUp(SoG.ItemCodex.ItemTypes._KeyItem_FFAmulet, CAS.LocalPlayer, true);
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Special_TeleportPlate, 0); //Bug fix for Chargelord "dupe".

                // Skips the two quests this one covers, without level switches; both of their
                // cases work whether or not those quests are active.
                this.SkipQuest(QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt, false);
                this.SkipQuest(QuestCodex.QuestID._MainQuest_PostSkyTemple_MarinoAmulet, false);

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.CollectorsHQ_MainHall));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PumpkinWoods_ElitesDiscovered);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PumpkinWoods_ExitedEast);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PumpkinWoods_GhostHunt_TalkToReverend);

                // Any active instance is dropped and replaced by a new one from
                // QuestCodex.GetQuestInstance, which is completed and then stored; List.Remove on
                // a null lookup result simply does nothing.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.FlyingTempleEntrance));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_PostSkyTemple_MarinoAmulet)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoStealTriggered);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoChase);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoDefeated);

                // Falls back to a new instance when the quest is not active, so the skip works
                // whether or not the quest was started; removing a fresh instance from the active
                // list then does nothing.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PostSkyTemple_MarinoAmulet);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_PostSkyTemple_MarinoAmulet);
                    xQuest.SetToCompleted();
                }
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // Besides adding the chase flag above, the trigger handler is run for it directly.
                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoChase, 2);

                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Marino);

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.CollectorsHQ_MainHall));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc)
            {
                CAS.Flags.Add(FlagCodex.FlagID._Map_Winterland);
                CAS.Flags.Add(FlagCodex.FlagID._Map_SantaFae);
                CAS.Flags.Add(FlagCodex.FlagID._Map_SeasonChange);
                CAS.Flags.Add(FlagCodex.FlagID._Map_EvergrindWest);
                CAS.Flags.Add(FlagCodex.FlagID._Teleport_SantaFae);

                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkWithDad);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkedWithLeader);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkedWithNanivaAndDad);
                // Removed rather than added, unlike every other flag set in these cases.
                CAS.Flags.Remove(FlagCodex.FlagID._MainStory_PostFlyingTemple_NanivaIsFollowing);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_CantEnterSantaFae);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_SeasonChangedTrigger);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_DefeatedSummerAndAutumn);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_HydraAwoken);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_HydraDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_Switch01Flipped);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_Switch02Flipped);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_F02Battle01Beaten);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_F02Battle02Beaten);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_EnterTempleLobby);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_ObstacleChallenge);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_ObstacleChallenge_Battle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_PuzzleBlockBridgeInWater);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_F03Puzzle03Beaten);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_F03Battle01Beaten);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_ObstacleCourseCutsceneWatched);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_ObstacleCourseBeaten);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_WinterBossCutscene);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_SeasonChange_TempleBeaten);
                CAS.Flags.Add(FlagCodex.FlagID._Gate_003_SeasonChangeFirstDoor);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_ReturnToSantaFae);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkWithFather);
                CAS.Flags.Add(FlagCodex.FlagID._Key_010_SeasonTempleAfterWaterPuzzle);     
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_EnterSantaFae);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_MovedTrees);

                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.AutumnFae);
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.WinterFae);
                

                // Fixes the render pass stored in the session data for three temple zones.
                Program.game.xGameSessionData.dSeasons[Level.ZoneEnum.SeasonChange_F1_Entrance] = SoG.RenderMaster.PlayfieldRenderPass.Winter;
                Program.game.xGameSessionData.dSeasons[Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss] = SoG.RenderMaster.PlayfieldRenderPass.Winter;
                Program.game.xGameSessionData.dSeasons[Level.ZoneEnum.SeasonChange_F4_BossRoom] = SoG.RenderMaster.PlayfieldRenderPass.Autumn;


                // Requires the quest to be active, as there is no fallback instance here.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // The toy factory sub-quest is skipped as well. Because the main arc was just
                // removed from the active list, that case finds no active main arc and leaves its
                // groups untouched.
                this.SkipQuest(QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest, false);

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.CollectorsHQ_MainHall));
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_TalkToSantaMom);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_TalkToDalbedex);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_ToyFactoryBattleRoom);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_ToyFactoryEntranceDalbedexFightSeen);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_ToyFactoryBeatToyMachine);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_ToyFactoryDalbedexSolverMaster);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Winterland_ToyFactoryTriggerTrainChallenge);
                
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.EnragedToyMachine);

                // Falls back to a new instance when the sub-quest is not active.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest);

                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_SeasonTemple_ToyFactoryQuest);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // When this sub-quest is skipped on its own while the main arc is still active,
                // the main arc is moved on by hand. Objective 1 is marked finished and the current
                // group set to 2 without CheckForCompleteSet, so no items are taken and no NPC
                // indicators refresh.
                Quest xMainQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_SeasonTemple_MainArc);
                if (xMainQuest != null)
                {
                    xMainQuest.lxObjectives[1].bFinished = true;
                    xMainQuest.byCurrentObjectiveGroup = 2;
                }

                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.EnragedToyMachine);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.WinterLand_Top), 3);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations)
            {
                // Marks all festival stages as done so the festival areas treat it as over.
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_QuintonFestivalPreparations);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_PickUpHoney);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_BeeQueenSpawned);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_BeginFestival);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_RunningComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_FishingComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_StrengthComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_AllClearAndTalkedToDad);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_IvyAndTheArtifacts);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_FerretCutsceneTriggered);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_FerretsDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_TakePhoto);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_SpawnIntoBlackFerretBattle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_GivenBakingSodaToDad);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JalneLinsDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_IvyInspectionFlag);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkedToFestivalTrader);


                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // Clears the HUD's tracked quest directly, since this path bypasses the completion
                // bookkeeping that clears it in CheckForCompleteSet.
                Program.game.xHUD.xTrackedQuest = null;

                if (bZoneAtEnd)
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.CollectorsHQ_MainHall), 4);
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_SpinsectChallengeCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_FlowerChallengeCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_HaggloxRanAway);
                CAS.Flags.Add(FlagCodex.FlagID._Chest_00050_MtBloom_SpinsectChallenge);
                CAS.Flags.Add(FlagCodex.FlagID._Chest_00051_MtBloom_FlowerChallenge);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest);
                // Falls back to a new instance when the first request is not active.
                if (xQuest == null)
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_MtBloom_FirstRequest);
                    xQuest.SetToCompleted();
                }
                else xQuest.SetToCompleted(); // This uses Set-To-Completed because we can't trust GetQuestInstance in this particular case.
                
                // With bZoneAtEnd the last objective is reopened and the quest is left in whatever
                // list it was in; without it the quest is moved to the completed list.
                if (bZoneAtEnd) //I.E. If we're going to start Quest #2
                {
                    xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;

                }
                else
                {
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);
                }
                

                // Registers the enemy in the journal whichever branch ran above.
                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.MountBloom_TopRight), 5);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_PoisonChallengeCompleted);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_PoisonFightTriggers);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_OpenedMountBloom);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_MushroomMinerRanAway);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_LurifixQuestline);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_StartedPhaseShiftChallenge);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_Poison02Fight);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_MountBloom_Poison03Fights);
                CAS.Flags.Add(FlagCodex.FlagID._Chest_00052_MtBloom_PoisonChallenge);

                CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge);

                // Falls back to a new instance when the second request is not active, then
                // archives it.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_MtBloom_SecondRequest);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.MountBloom_TopRight), 5);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }


            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02MonkeysFreed);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02EliteEchoDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02HasUsedDamControls);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02ManaBridgeComplete);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkedToManaAboutQuest);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkedToSizou);

                // Falls back to a new instance when the quest is not active.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.TimeTown_Map02), 1);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02AcquiredAle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02AleBarrelPositionedCorrectly);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02FightInsideInnPresent);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02HasUsedDamControls);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02InspectBarrel);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02InspectBottle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToBranDi);

                // From here the cases pass enQuest directly, which equals the ID tested by their
                // branch.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuest);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(enQuest);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.TimeTown_Map02), 1);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_TaiMing_TreasureForAKing)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_BattleRoomDefeated);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_FallingPuzzleSolved_StatueOnLower);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_MonkeyDoorOpened);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_MonkeyKeyPickedUp);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_PhaseShiftSolved);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_PickedUpCrown);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_StatueRoomSolved);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuest);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(enQuest);
                    xQuest.SetToCompleted();
                }

                // Same reopen-or-archive choice as for the first Mt Bloom request; only the
                // archive branch adds two further story flags.
                if (bZoneAtEnd) //I.E. If we're going to start Quest #2
                {
                    xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;

                }
                else
                {
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);
                    CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02GiveCrownToTessen);
                    CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfFaith);
                }

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.TimeTown_Map02), 7);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_Desert_AFarePrice)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_BoulderTrigger);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_FoundTranslations);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_GotQuestFromBlackFerrets);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_MathPuzzleCutsceneWatched);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_StatuePuzzleSolved);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToArcha);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToDee);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToFidget);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_Tome_TalkedToFinder);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_FoundMainRuinTreasure);

                // Falls back to a new instance when the quest is not active.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuest);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(enQuest);
                    xQuest.SetToCompleted();
                }

                // Here bZoneAtEnd only reopens the last objective. Neither branch touches
                // lxActiveQuests or lxCompletedQuests, so the quest stays wherever it was, or in
                // no list for a fresh instance.
                if (bZoneAtEnd) //I.E. If we're going to start Quest #2
                {
                    xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;

                }
                

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.Desert_Left), 3);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost01_PianistKiy);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost02_BouncerMac);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost03_BarbackShaik);

                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_DefeatedEvilEye);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_KickedDownRopeLadderInCabin);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF3BattleRoomA);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF3BattleRoomB);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_FinishedTorchPuzzle);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_GetMixeQuest);
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_FinishedMixeQuest);

                // Falls back to a new instance when the quest is not active.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuest);
                if (xQuest != null) xQuest.SetToCompleted();
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(enQuest);
                    xQuest.SetToCompleted();
                }

                // As in the previous case, the quest lists are left unchanged; only the last
                // objective is reopened.
                if (bZoneAtEnd) //I.E. If we're going to start Quest #2
                {
                    xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;
                }


                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.GhostShip_F3EntranceHub), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }



            // A separate if chain for side quests. Because main-quest and side-quest IDs differ,
            // at most one case across both chains runs.
            if (enQuest == QuestCodex.QuestID._SideQuest_ChickenSavior)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_EvergrindFields_ChickenSaveStart);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_EvergrindFIelds_ChickenSaveFinished);

                // Side-quest cases from here down to _SideQuest_TheLostCatPic use the active
                // instance without a null test, so those quests must be active. The later cases
                // fall back to a fresh instance.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_ChickenSavior);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(SoG.Level.ZoneEnum.EvergrindFields_West), 1);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_CookingWitchCandy)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Halloween_Witch_GatherStuffStart);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Halloween_Witch_GatherStuffComplete);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_CookingWitchCandy);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    // Most side quests reload the zone the player is in rather than a fixed one;
                    // the second argument varies per case.
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_CrystalClear)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_CrystalClear);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_FaerlyBrave)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Winterland_FaerlyBraveFinished);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_FaerlyBrave);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_ForOldTimes)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Evergrind_Pidgy_Joe01TalkToJoe);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Evergrind_Pidgy_Joe01Finished);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_ForOldTimes);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_PetDetective)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_MountBloom_ChickenReward);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_PetDetective);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_PoorThanksgiving)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_PoorThanksgiving);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 3);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_PumpkinInspection)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_PumpkinInspection);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                //Gain first flask.
                if (CAS.LocalPlayer.xInventory.iMaxPotions == 1)
                {
                    // Only when exactly one flask slot is held: the event flag goes into the
                    // session's active flags and one flask is granted. A character who already
                    // holds more slots gets nothing.
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetSecondPotionFlask);
                    Program.game._Player_GetPotionFlask(CAS.LocalPlayer, -1);
                }

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_SlimeAndRing)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SlimeAndRing);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 1);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_SplitTheBill)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SplitTheBill);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_SteveGetsFired)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_MountBloom_StevesPickaxeFound);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_SteveGetsFired);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheGoblinGrinch)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheGoblinGrinch);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheAlchemistsApprentice);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                //Gain Second potion in UI
                if (CAS.LocalPlayer.xInventory.iMaxPotions == 2)
                {
                    // Same flask pattern, gated on exactly two slots, for the next flask.
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Event_GetThirdPotionFlask);
                    Program.game._Player_GetPotionFlask(CAS.LocalPlayer, -1);
                }

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_IceCreamRun)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_IceCreamRun);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // Added to henActiveFlags in the session data rather than to CAS.Flags like most
                // story flags here.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._SideQuest_Desert_BridgeRepaired);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_Vanjie)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_Vanjie);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);


                if (bZoneAtEnd)
                {
                    // Fixed coordinates are used here in place of the usual copy of the player's
                    // current position.
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    //Move to another position so not to end up on a severed level exit
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = new Vector2(956f, 846f);


                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_ForExposure)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_ForExposure);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_ForMoreExposure)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_ForMoreExposure);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_ForMostExposure)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_ForMostExposure);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheMuseumIsClosed)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheMuseumIsClosed);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 2);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_GoneWithTheWind)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_GoneWithTheWind);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                // The completion flag is added after the list move.
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Desert_FinishGoneWithTheWind);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_GroceryRun)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_GroceryRun);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 4);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_FinderKeepsHers)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_FinderKeepsHers);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheLostCatPic)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheLostCatPic);

                xQuest.SetToCompleted();
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Program.game.xLevelMaster.xCurrentLevel.enZone), 3);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3)
            {
                // Marks the whole set of ghost and errand flags done, including one main-story
                // flag, so the ship areas treat the ball quest as finished.
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_RanAwayFromMixeAfterQuestFinish);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost04_Pine);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost05_OldMan);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost06_ChefBrule);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost07_OldWoman);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost08_OldCoupleSaved);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost09_Fae);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost10_SeamstressWove);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost11_DoctorBoris);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost12_DivaAna);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost13_Kailan);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost14_HeadlessGhost);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost18_Ancelotte);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_MaidWispMoved01);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_MaidWispMoved02);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_MaidWispMoved03);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_MaidWispMovedToF3);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_PickUpBrulesHead);
                CAS.Flags.Add(FlagCodex.FlagID._Event_GotMirrorFromMirar);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_GhostShip_PickUpDrBorisLibraryBook);

                // Falls back to a new instance when the quest is not active; the remaining
                // side-quest cases follow this pattern.
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);


                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.GhostShip_F3EntranceHub), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_PhaseOff)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_FlyingFortress_OpenTanniesCourse);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_FlyingFortress_BeatTanniesCourseOnce);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_PhaseOff);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_PhaseOff);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);


                if (bZoneAtEnd)
                {
                    // Sends the player into the course with a fixed spawn point instead of their
                    // current position.
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.FlyingTemple_TanniesCourse), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = new Vector2(321, 1717);
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_OneMeaslySlime)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_OneMeaslySlime);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_OneMeaslySlime);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.MarinoMansion_Main), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_AWordFromOurSponsors)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_AWordFromOurSponsors);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_AWordFromOurSponsors);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.MarinoMansion_Main), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_BloomyBarnBrawl)
            {
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_BloomyBarnBrawl);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_BloomyBarnBrawl);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    // No spawn position is forced in this case.
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindFields_West), 3);
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_TheRemedy)
            {
                // The three key items are zeroed before completion, whether or not any were held.
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_Eacorn, 0);
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_DesertRose, 0);
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_SuperSaladLeaf, 0);

                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_TheRemedy_GotDesertRoseFromFarma);
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_TheRemedy_GetSuperSalad);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_TheRemedy);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_TheRemedy);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindCity_Main), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_LeafingHome)
            {
                // The key item is zeroed before completion, as in the previous case.
                CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_Leafcifer, 0);

                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_LeafingHome);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_LeafingHome);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.HalloweenForest_WailingWoods), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
            else if (enQuest == QuestCodex.QuestID._SideQuest_CareerChange)
            {
                CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Desert_CareerChange_TalkToSteve);
                Quest xQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_CareerChange);
                if (xQuest != null)
                {
                    xQuest.SetToCompleted();
                }
                else
                {
                    xQuest = QuestCodex.GetQuestInstance(QuestCodex.QuestID._SideQuest_CareerChange);
                    xQuest.SetToCompleted();
                }

                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(xQuest);
                CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Remove(xQuest);

                if (bZoneAtEnd)
                {
                    // Last case; an ID matching neither chain leaves all state unchanged.
                    Program.game._Level_PrepareSwitchAuto(SoG.LevelBlueprint.GetBlueprint(Level.ZoneEnum.Desert_PortTown), 0);
                    Program.game.xLevelMaster.v2ForceLocalSpawnPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos; //So we don't show up in the World Map Chamber.
                }
            }
        }
    }
}
