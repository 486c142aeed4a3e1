using System.IO;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Writes a quickslot as __Loading_LoadQuickslot reads it: a tag byte (0 empty, 1 item,
        /// 2 spell) followed by an Int32 item type or a UInt16 spell type.
        /// </summary>
        public void __Saving_WriteQuickslot(BinaryWriter bw, Equipment.QuickSlot xSlot)
        {
            if (xSlot == null || xSlot.enType == Equipment.QuickSlot.Type.Null)
            {
                bw.Write((byte)0);
            }
            else if (xSlot.enType == Equipment.QuickSlot.Type.Item)
            {
                bw.Write((byte)1);
                bw.Write((int)xSlot.GetItemTypeIfAny());
            }
            else
            {
                bw.Write((byte)2);
                bw.Write((ushort)xSlot.GetSpellTypeIfAny());
            }
        }

        /// <summary>A player standing within fDistance of v2Pos, or null.</summary>
        public PlayerView _Player_CheckIfSomeoneIsCloseToPosition(Microsoft.Xna.Framework.Vector2 v2Pos, float fDistance)
        {
            foreach (PlayerView xView in dixPlayers.Values)
                if (Microsoft.Xna.Framework.Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2Pos) < fDistance)
                    return xView;
            return null;
        }

        /// <summary>Puts xSlot into the player's quickslot enSlot (QuickSlot1 to QuickSlot10).</summary>
        public void _Player_EquipNewQuickslot(PlayerView xView, Equipment.QuickSlot xSlot, Equipment.EquipSlot enSlot)
        {
            xView.xEquipment.SetQuickSlotByNumber(xSlot, (byte)enSlot - (byte)Equipment.EquipSlot.QuickSlot1 + 1);
        }
    }
}
