/*
 * Quest reward that records a town upgrade item type in the world data and, when this game is the
 * network server, sends that upgrade to the other players. The journal shows one fixed
 * town-upgrade icon, whatever enTrueReward is.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants an upgrade to the Quest-Reward Town.
    /// </summary>
    public class TownUpgradeReward : QuestReward
    {
        public SoG.ItemCodex.ItemTypes enTrueReward;

        #region Constructor
        public TownUpgradeReward(SoG.ItemCodex.ItemTypes enUpgrade)
        {
            enTrueReward = enUpgrade;
        }
        #endregion

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Returns before recording or sending anything when AwardGot() is true.
            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            // Appended without a duplicate check. Clients and offline games only record the
            // upgrade locally.
            SoG.Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Add(enTrueReward);

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // The three writes below form the message body, and the receiving side must read a
                // byte, a byte and an Int32 in this order.
                SoG.OutMessage outMsg = SoG.Program.game._Network_CreateMessage();

                outMsg.Write((byte)99); // Message Type
                outMsg.Write((byte)1); // Town Upgrade
                outMsg.Write((Int32)enTrueReward); // Upgrade Type

                // ReliableOrdered makes Lidgren resend the message until it arrives and deliver it
                // in send order.
                SoG.Program.game._Network_SendMessage(outMsg, 12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            // Always drawn, shifted 34 scaled pixels right through the origin offset.
            spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardTownUpgrade, p_v2TopLeft + new Vector2(43, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardTownUpgrade.Bounds.Center)) + p_v2Offset + new Vector2(-34, 0), p_fScale * fUniversalScale, SpriteEffects.None, 0);
        }
    }
}
