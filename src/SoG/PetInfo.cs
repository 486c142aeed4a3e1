/*
 * Holds one pet's type, name, level, skin and per-stat levels, level progress and derived bonuses,
 * and moves them to and from binary streams. The constructor gives every stat except None a zero
 * entry in all three dictionaries, so the writers and CalculateBonusValues can index them without
 * missing keys. The BinaryWriter/BinaryReader pair carries the NPC type, levels and progress. The
 * OutMessage/InMessage pair carries name, level, skin and levels only, while
 * WriteBasicInfo/ReadBasicInfo carry the type and skin. Each reader must consume fields in its
 * writer's order, with stats in HP, SP, Damage, Crit, Speed order.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SoG
{
    public class PetInfo
    {
        public PlayerView xOwnerView = null;

        public NPCCodex.NPCTypes enNPCType;
        public string sName;
        /// <summary>
        /// Both writers store this as a single byte, so only values 0 to 255 survive a round trip.
        /// </summary>
        public int iLevel = 1;
        public byte bySkin;
        /// <summary>
        /// Derived values that are never serialized; they are rebuilt from deniStatLevels by
        /// CalculateBonusValues after every ReadFrom.
        /// </summary>
        public Dictionary<PetBonus, ushort> deniStatBonuses = new Dictionary<PetBonus, ushort>();
        public Dictionary<PetBonus, ushort> deniStatLevels = new Dictionary<PetBonus, ushort>();
        /// <summary>
        /// Only the BinaryWriter format carries progress, so a pet read from an InMessage keeps
        /// whatever progress it already had, which is zero on a new instance.
        /// </summary>
        public Dictionary<PetBonus, ushort> deniStatLevelProgress = new Dictionary<PetBonus, ushort>();

        /// <summary>
        /// None never gets a dictionary entry, so indexing any of the three dictionaries with it
        /// throws KeyNotFoundException.
        /// </summary>
        public enum PetBonus
        {
            None,
            HP,
            SP,
            Damage,
            Speed,
            Crit,
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="xOwnerView">xOwnerView</param>
        public PetInfo(PlayerView xOwnerView)
        {
            // xOwnerView may be null depending on our situation
            this.xOwnerView = xOwnerView;

            // Seeding all five keys is what lets the indexer reads in the writers succeed on a
            // freshly created pet.
            this.deniStatLevels[PetBonus.HP] = 0;
            this.deniStatLevels[PetBonus.Damage] = 0;
            this.deniStatLevels[PetBonus.Crit] = 0;
            this.deniStatLevels[PetBonus.SP] = 0;
            this.deniStatLevels[PetBonus.Speed] = 0;

            this.deniStatLevelProgress[PetBonus.HP] = 0;
            this.deniStatLevelProgress[PetBonus.Damage] = 0;
            this.deniStatLevelProgress[PetBonus.Crit] = 0;
            this.deniStatLevelProgress[PetBonus.SP] = 0;
            this.deniStatLevelProgress[PetBonus.Speed] = 0;

            this.deniStatBonuses[PetBonus.HP] = 0;
            this.deniStatBonuses[PetBonus.Damage] = 0;
            this.deniStatBonuses[PetBonus.Crit] = 0;
            this.deniStatBonuses[PetBonus.SP] = 0;
            this.deniStatBonuses[PetBonus.Speed] = 0;
        }

        /// <summary>
        /// Create Pet from Enemy (always level 1)
        /// </summary>
        /// <param name="enEnemyType">enEnemyType</param>
        public void CreateNew(EnemyCodex.EnemyTypes enEnemyType)
        {
            this.enNPCType = PetCodex.EnemyTypeToNPC(enEnemyType);

            // Enemy types not listed and outside the Ostrich to ChiliPepper range leave sName
            // untouched, which is null on a new instance. The range test depends on the enum's
            // numeric order. Level and skin are not changed here.
            if (enEnemyType == EnemyCodex.EnemyTypes.Rabbi) { this.sName = "Rabby"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.GreenSlime) { this.sName = "Slimy"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Pumpkin) { this.sName = "Jumpkin"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.GiftBoxMelee) { this.sName = "Gift Box"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Bee) { this.sName = "Mrs. Bee"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Chicken) { this.sName = "Chicken"; }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Wisp) { this.sName = "Wisp"; }
            else if (enEnemyType >= EnemyCodex.EnemyTypes.Ostrich && enEnemyType <= EnemyCodex.EnemyTypes.ChiliPepper) { this.sName = "Veggie"; }
        }

        /// <summary>
        /// Write to Binary (with type)
        /// </summary>
        /// <param name="bw">bw</param>
        public void WriteTo(BinaryWriter bw)
        {
            // Layout: int type, length-prefixed string, byte level, byte skin, five ushort levels,
            // then five ushort progress values. For the name "Rabby" that is 4 + 6 + 1 + 1 + 10 +
            // 10 = 32 bytes.
            bw.Write((int)this.enNPCType);
            bw.Write(this.sName);
            bw.Write((byte)this.iLevel);
            bw.Write(this.bySkin);
            bw.Write(this.deniStatLevels[PetBonus.HP]);
            bw.Write(this.deniStatLevels[PetBonus.SP]);
            bw.Write(this.deniStatLevels[PetBonus.Damage]);
            bw.Write(this.deniStatLevels[PetBonus.Crit]);
            bw.Write(this.deniStatLevels[PetBonus.Speed]);
            bw.Write(this.deniStatLevelProgress[PetBonus.HP]);
            bw.Write(this.deniStatLevelProgress[PetBonus.SP]);
            bw.Write(this.deniStatLevelProgress[PetBonus.Damage]);
            bw.Write(this.deniStatLevelProgress[PetBonus.Crit]);
            bw.Write(this.deniStatLevelProgress[PetBonus.Speed]);
        }

        /// <summary>
        /// Write to Binary
        /// </summary>
        /// <param name="bw">bw</param>
        public void WriteTo(OutMessage bw)
        {
            // The type and progress are left out, so the receiver needs WriteBasicInfo's data to
            // know what the pet is.
            bw.Write(this.sName);
            bw.Write((byte)this.iLevel);
            bw.Write(this.bySkin);
            bw.Write(this.deniStatLevels[PetBonus.HP]);
            bw.Write(this.deniStatLevels[PetBonus.SP]);
            bw.Write(this.deniStatLevels[PetBonus.Damage]);
            bw.Write(this.deniStatLevels[PetBonus.Crit]);
            bw.Write(this.deniStatLevels[PetBonus.Speed]);
        }

        /// <summary>
        /// Read from Binary (with type)
        /// </summary>
        /// <param name="br">br</param>
        public void ReadFrom(BinaryReader br)
        {
            // Reads must mirror WriteTo(BinaryWriter) exactly; swapping any two lines shifts every
            // later field.
            this.enNPCType = (NPCCodex.NPCTypes)br.ReadInt32();
            this.sName = br.ReadString();
            this.iLevel = br.ReadByte();
            this.bySkin = br.ReadByte();
            this.deniStatLevels[PetBonus.HP] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.SP] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Damage] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Crit] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Speed] = br.ReadUInt16();
            this.deniStatLevelProgress[PetBonus.HP] = br.ReadUInt16();
            this.deniStatLevelProgress[PetBonus.SP] = br.ReadUInt16();
            this.deniStatLevelProgress[PetBonus.Damage] = br.ReadUInt16();
            this.deniStatLevelProgress[PetBonus.Crit] = br.ReadUInt16();
            this.deniStatLevelProgress[PetBonus.Speed] = br.ReadUInt16();
            // Bonuses are not stored, so they are rebuilt here from the levels just read.
            this.CalculateBonusValues();
        }

        /// <summary>
        /// Read from Binary
        /// </summary>
        /// <param name="br">br</param>
        public void ReadFrom(InMessage br)
        {
            // Reads no type and no progress, matching WriteTo(OutMessage).
            this.sName = br.ReadString();
            this.iLevel = br.ReadByte();
            this.bySkin = br.ReadByte();
            this.deniStatLevels[PetBonus.HP] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.SP] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Damage] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Crit] = br.ReadUInt16();
            this.deniStatLevels[PetBonus.Speed] = br.ReadUInt16();
            this.CalculateBonusValues();

            // Runs after CalculateBonusValues so the game receives the freshly computed bonuses.
            Program.GetTheGame()._Pet_AddPetBonuses(this);
        }

        /// <summary>
        /// Write to Binary (without stats)
        /// </summary>
        /// <param name="bw">bw</param>
        public void WriteBasicInfo(OutMessage bw)
        {
            bw.Write((int)this.enNPCType);
            bw.Write(this.bySkin);
        }

        /// <summary>
        /// Read from Binary (without stats)
        /// </summary>
        /// <param name="br">br</param>
        public void ReadBasicInfo(InMessage br, int iPreReadInt = -1)
        {
            // The -1 default means the type is still in the stream. A caller that already consumed
            // that int passes it in instead, so a type value of -1 cannot be passed this way.
            if (iPreReadInt == -1)
            {
                this.enNPCType = (NPCCodex.NPCTypes)br.ReadInt32();
            }
            else
            {
                this.enNPCType = (NPCCodex.NPCTypes)iPreReadInt;
            }

            this.bySkin = br.ReadByte();
        }

        public void CalculateBonusValues()
        {
            // Each bonus is the stat's level times its per-level spell variable, cast to ushort. A
            // level of 3 with a per-level value of 5 gives 15.
            this.deniStatBonuses[PetBonus.HP] = (ushort)(this.deniStatLevels[PetBonus.HP] * SpellVariable.Get(SpellVariable.Handle.Pets_Bonuses_HPBoostPerLevel));
            this.deniStatBonuses[PetBonus.SP] = (ushort)(this.deniStatLevels[PetBonus.SP] * SpellVariable.Get(SpellVariable.Handle.Pets_Bonuses_EnergyBoostPerLevel));
            this.deniStatBonuses[PetBonus.Damage] = (ushort)(this.deniStatLevels[PetBonus.Damage] * SpellVariable.Get(SpellVariable.Handle.Pets_Bonuses_DamageBoostPerLevel));
            this.deniStatBonuses[PetBonus.Crit] = (ushort)(this.deniStatLevels[PetBonus.Crit] * SpellVariable.Get(SpellVariable.Handle.Pets_Bonuses_CritChancePerLevel));
            this.deniStatBonuses[PetBonus.Speed] = (ushort)(this.deniStatLevels[PetBonus.Speed] * SpellVariable.Get(SpellVariable.Handle.Pets_Bonuses_SpeedPerLevel));
        }
    }
}
