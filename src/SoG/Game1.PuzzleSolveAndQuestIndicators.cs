/*
 * Handles puzzle-solved events and clears NPC quest markers. For two known puzzle flags,
 * _Puzzles_EventOnSolve records the flag, signals entry 0 of dbyxBagmen and plays a fanfare; a
 * server then relays the flag to remote players. Any other flag goes to the trigger handler
 * instead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region events
        public void _Puzzles_EventOnSolve(FlagCodex.FlagID enFlag)
        {
            switch (enFlag)
            {
                case FlagCodex.FlagID._Puzzle_001:
                {
                    // Store the flag in the session's active set, then send instruction 0 with no
                    // arguments to entry 0 of dbyxBagmen, which must exist.
                    xGameSessionData.henActiveFlags.Add(enFlag);
                    xEntityMaster.dbyxBagmen[0].OnInstruction(0, new float[0]);
                    Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");

                    break;
                }

                case FlagCodex.FlagID._Puzzle_007_WinterlandBlockpuzzle01:
                {
                    xGameSessionData.henActiveFlags.Add(enFlag);
                    xEntityMaster.dbyxBagmen[0].OnInstruction(0, new float[0]);
                    Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");

                    break;
                }

                default:
                {
                    // Returning here skips the network relay, so only the two listed flags are
                    // broadcast.
                    _Trigger_HandleTriggerEvent(enFlag);
                    return;
                }
            }

            // sync up the puzzle solved flag if a server
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xCurPlayer in dixPlayers.Values)
                {
                    // The host has already applied the flag itself, so only remote players get the
                    // packet.
                    if (xCurPlayer != xLocalPlayer)
                    {
                        OutMessage xMsg = _Network_CreateMessage();
                        xMsg.Write(Convert.ToByte(PacketType.PuzzleSolved));
                        // The layout is the one-byte packet type followed by the flag as a 16-bit
                        // value.
                        xMsg.Write(Convert.ToUInt16(enFlag));

                        _Network_SendMessage(xMsg, xCurPlayer, 13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
        #endregion //events

        #region NPC quest indicators
        public void _NPC_QuestIndicatorUpdateByQuest( Quests.Quest xQuest )
        {
            // The quest argument is unused; all NPC markers are rechecked.
            _NPC_CheckForQuests();
        }

        public void _NPC_RemoveQuestIndicators()
        {
            foreach ( NPC xCurrentNPC in dixNPCList.Values )
            {
                // Setting all three fields to None clears every marker on that NPC.
                xCurrentNPC.enQuestAvailable = Quests.QuestCodex.QuestID.None;
                xCurrentNPC.enQuestGiven = Quests.QuestCodex.QuestID.None;
                xCurrentNPC.enQuestUpdate = Quests.QuestCodex.QuestID.None;
            }
        }


        #endregion 
    }
}
