/*
 * Host and clients keep an enemy's loot, experience and level settings in step. The host writes
 * the enemy id, three flags and the level into one reliable ordered message, and the receiver
 * reads the same fields in the same order and copies them onto the enemy with that id.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Host only: tells the clients the loot, experience and level settings an enemy was given
        /// after it spawned (message 255, sub-type 52), since clients run the loot step too.
        /// </summary>
        public void _Enemy_SendAdjustedRewardsToClients(Enemy xEnemy)
        {
            // Any role other than server sends nothing.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return;
            }
            OutMessage xOut = _Network_CreateMessage();
            xOut.Write((byte)255);
            xOut.Write((byte)52);
            // The write order here must match the reads in _Enemy_ReadAdjustedRewards. Changing
            // one side alone breaks the other.
            xOut.Write(xEnemy.iID);
            xOut.Write(xEnemy.bDropsAnyLoot);
            xOut.Write(xEnemy.bDropsNoRegularLoot);
            xOut.Write(xEnemy.bExpAwarded);
            xOut.Write(xEnemy.xBaseStats.iLevel);
            _Network_SendMessage(xOut, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// A blast with the usual knockback of 30.
        /// </summary>
        public _EnemySpells_ArbitraryCircularExplosion _Spells_CreateArbitraryCircularExplosion(Vector2 v2Position, float fRadius, int iDamage)
        {
            return _Spells_CreateArbitraryCircularExplosion(v2Position, fRadius, iDamage, 30);
        }

        public void _Enemy_ReadAdjustedRewards(InMessage msg)
        {
            // The reads mirror the writes after the two header bytes: id, three flags, then level.
            ushort iEnemyID = msg.ReadUInt16();
            bool bDropsAnyLoot = msg.ReadBoolean();
            bool bDropsNoRegularLoot = msg.ReadBoolean();
            bool bExpAwarded = msg.ReadBoolean();
            int iLevel = msg.ReadInt32();
            // Every field is read before the lookup, and an id missing from dixEnemyList is
            // ignored.
            if (!dixEnemyList.ContainsKey(iEnemyID))
            {
                return;
            }
            Enemy xEnemy = dixEnemyList[iEnemyID];
            xEnemy.bDropsAnyLoot = bDropsAnyLoot;
            xEnemy.bDropsNoRegularLoot = bDropsNoRegularLoot;
            xEnemy.bExpAwarded = bExpAwarded;
            xEnemy.xBaseStats.iLevel = iLevel;
        }
    }
}
