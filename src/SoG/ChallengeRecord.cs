/*
 * Stores a challenge result as a total grade plus a list of sub-grade entries, and moves it to and
 * from a binary stream or a network message. Both writers emit the total grade byte and an
 * entry-count byte. Each entry then gets its type byte, its grade byte and, only for time or
 * damage types, an Int32 value. Each reader expects exactly that order. ChallengeRecordEntry holds
 * one sub-grade and formats its value for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public class ChallengeRecord
    {
        public ChallengeDataHolder.Grade enTotalGrade = ChallengeDataHolder.Grade.C;
        public List<ChallengeRecordEntry> lxSubGrades = new List<ChallengeRecordEntry>();

        /// <summary>
        /// Adds the given entries to the list as the same object references, not copies, in the
        /// order given. CompareResults relies on time being at index 0 and damage at index 1.
        /// </summary>
        public ChallengeRecord(ChallengeDataHolder.Grade enTotalGrade, params ChallengeRecordEntry[] axSubGrades)
        {
            this.enTotalGrade = enTotalGrade;
            for (int i = 0; i < axSubGrades.Length; i++)
                lxSubGrades.Add(axSubGrades[i]);
        }

        /// <summary>
        /// Layout: total grade byte, count byte, then for each entry a type byte, a grade byte, and
        /// an Int32 value only for time or damage types. An entry of any other type has its type
        /// and grade bytes read and carries no value. This matches
        /// the order WriteToBinary uses.
        /// </summary>
        public static ChallengeRecord ReadFromBinaryReader(System.IO.BinaryReader br)
        {
            ChallengeDataHolder.Grade enTotalGrade = (ChallengeDataHolder.Grade)br.ReadByte();
            byte byNoEntries = br.ReadByte();
            List<ChallengeRecordEntry> lxEntries = new List<ChallengeRecordEntry>();
            for (int i = 0; i < byNoEntries; i++)
            {
                ChallengeDataHolder.GradeType enGradeType = (ChallengeDataHolder.GradeType)br.ReadByte();
                // Each branch reads the grade byte before the Int32, matching the write order.
                // Reading them the other way round would shift every later field.
                if (enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)br.ReadByte(), br.ReadInt32()));
                else if (enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)br.ReadByte(), br.ReadInt32()));
                else
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)br.ReadByte()));
            }
            return new ChallengeRecord(enTotalGrade, lxEntries.ToArray());
        }

        /// <summary>
        /// The network counterpart of ReadFromBinaryReader, reading the layout that WriteToNetwork
        /// emits.
        /// </summary>
        public static ChallengeRecord ReadFromNetworkReader(InMessage msg)
        {
            ChallengeDataHolder.Grade enTotalGrade = (ChallengeDataHolder.Grade)msg.ReadByte();
            byte byNoEntries = msg.ReadByte();
            List<ChallengeRecordEntry> lxEntries = new List<ChallengeRecordEntry>();
            for (int i = 0; i < byNoEntries; i++)
            {
                ChallengeDataHolder.GradeType enGradeType = (ChallengeDataHolder.GradeType)msg.ReadByte();
                if (enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)msg.ReadByte(), msg.ReadInt32()));
                else if (enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)msg.ReadByte(), msg.ReadInt32()));
                else
                    lxEntries.Add(new ChallengeRecordEntry(enGradeType, (ChallengeDataHolder.Grade)msg.ReadByte()));
            }
            return new ChallengeRecord(enTotalGrade, lxEntries.ToArray());
        }

        public void WriteToBinary(System.IO.BinaryWriter bw)
        {
            bw.Write((byte)enTotalGrade);
            // The count is narrowed to one byte, so the list must hold 255 entries or fewer for
            // the reader to see the same count.
            bw.Write((byte)lxSubGrades.Count);
            for (int i = 0; i < lxSubGrades.Count; i++)
            {
                bw.Write((byte)lxSubGrades[i].enGradeType);
                bw.Write((byte)lxSubGrades[i].enGradeValue);
                // Only iValue is ever written. fValue and sValue are not part of the layout and
                // read back as 0 and null.
                if (lxSubGrades[i].enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                    bw.Write(lxSubGrades[i].iValue);
                else if (lxSubGrades[i].enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                    bw.Write(lxSubGrades[i].iValue);
            }
        }

        /// <summary>
        /// Writes the same layout as WriteToBinary, for ReadFromNetworkReader.
        /// </summary>
        public void WriteToNetwork(OutMessage om)
        {
            om.Write((byte)enTotalGrade);
            om.Write((byte)lxSubGrades.Count);
            for (int i = 0; i < lxSubGrades.Count; i++)
            {
                om.Write((byte)lxSubGrades[i].enGradeType);
                om.Write((byte)lxSubGrades[i].enGradeValue);
                if (lxSubGrades[i].enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                    om.Write(lxSubGrades[i].iValue);
                else if (lxSubGrades[i].enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                    om.Write(lxSubGrades[i].iValue);
            }
        }
    }

    /// <summary>
    /// One graded measurement: its type, its grade and, depending on the constructor used, an
    /// integer, float or string value. Values that are not set stay 0 or null.
    /// </summary>
    public class ChallengeRecordEntry
    {
        public ChallengeRecordEntry(ChallengeDataHolder.GradeType enGradeType, ChallengeDataHolder.Grade enGradeValue)
        {
            this.enGradeType = enGradeType;
            this.enGradeValue = enGradeValue;
        }

        public ChallengeRecordEntry(ChallengeDataHolder.GradeType enGradeType, ChallengeDataHolder.Grade enGradeValue, int iValue)
        {
            this.enGradeType = enGradeType;
            this.enGradeValue = enGradeValue;
            this.iValue = iValue;
        }

        public ChallengeRecordEntry(ChallengeDataHolder.GradeType enGradeType, ChallengeDataHolder.Grade enGradeValue, float fValue)
        {
            this.enGradeType = enGradeType;
            this.enGradeValue = enGradeValue;
            this.fValue = fValue;
        }

        public ChallengeRecordEntry(ChallengeDataHolder.GradeType enGradeType, ChallengeDataHolder.Grade enGradeValue, string sValue)
        {
            this.enGradeType = enGradeType;
            this.enGradeValue = enGradeValue;
            this.sValue = sValue;
        }

        /// <summary>
        /// Treats iValue as a count of seconds. For 3725 that gives 3725 % 60 = 5 seconds, 125 / 60
        /// = 2 minutes and 1 hour, printed as "01:02:05". Damage entries print the plain number,
        /// and every other type returns an empty string.
        /// </summary>
        public override string ToString()
        {
            string sToWrite = "";
            if (enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
            {
                int iSec = iValue % 60;
                int iMin = (iValue % 3600) / 60;
                int iHour = iValue / 3600;
                string sHour = "";
                string sMin = "";
                string sSec = "";

                // Each part below 10 gets a leading zero; hours of 100 or more simply print with
                // more digits.
                if (iSec < 10)
                    sSec += '0';
                if (iHour < 10)
                    sHour += '0';
                if (iMin < 10)
                    sMin += '0';

                sSec += iSec;
                sHour += iHour;
                sMin += iMin;
                sToWrite = sHour + ":" + sMin + ":" + sSec;
            }
            else if (enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
            {
                sToWrite = ("" + iValue);
            }
            return sToWrite;
        }

        public ChallengeDataHolder.GradeType enGradeType;
        public int iValue = 0;
        public float fValue = 0;
        public string sValue = null;
        public ChallengeDataHolder.Grade enGradeValue;
    }
}
