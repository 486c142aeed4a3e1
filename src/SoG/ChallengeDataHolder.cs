/*
 * Collects the time and damage a player builds up during a challenge run, then grades them once
 * against fixed thresholds for each challenge. While bActive is true, AddTime and AddDamageReceive
 * add to private totals. CompareResults stops that, builds a time entry and a damage entry, checks
 * each against the local player's journal record for the same challenge, averages the two grades
 * into a total and stores a new ChallengeRecord with bVictoryToAward set. MergeRecords and
 * IsBetterThan combine two records, keeping the better value for each entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    /// <summary>
    /// A class to compare results to challenge records etc.
    /// </summary>
    public class ChallengeDataHolder
    {
        /// <summary>
        /// Picks the grading branch in CompareResults and is also the key into the journal's record
        /// dictionary. Only Challenge01_SuperTrials, Challenge03_KingSlime and the three Gauntlet
        /// values have grading branches.
        /// </summary>
        public enum ChallangeType : ushort
        {
            None = 0,
            Challenge01_SuperTrials = 1,
            Challenge02_DodgeBall = 2,
            Challenge03_KingSlime = 3,
            Challenge04_Gauntlet02 = 4,
            Challenge05_Gauntlet03 = 5,
            Challenge06_Gauntlet04 = 6,
            Challenges = 999,
            Versus01_Chicken = 1000,
            Versus02_FarmOff = 1001,
            BossPracticeAssist = 1002,
            BossPracticeSolo = 1003,
        }

        public const int NumberOfChallenges = 2;

        public ChallengeDataHolder(ChallangeType enType)
        {
            enChallengeType = enType;
        }

        /// <summary>
        /// Set once by the constructor; used both to choose the grading branch and as the journal
        /// lookup key.
        /// </summary>
        public ChallangeType enChallengeType;
        /// <summary>
        /// Stays Grade.None unless CompareResults finds an existing journal record, in which case
        /// it holds that record's total grade.
        /// </summary>
        public Grade enPreviousBest = Grade.None;
        public Grade enTotalGrade;
        /// <summary>
        /// Starts true. CompareResults clears it, after which AddTime and AddDamageReceive do
        /// nothing, so the graded totals cannot change afterwards.
        /// </summary>
        public bool bActive = true;
        /// <summary>
        /// Rebuilt by each CompareResults call with the time entry at index 0 and the damage entry
        /// at index 1. The journal comparisons read lxSubGrades in that same order.
        /// </summary>
        public List<ChallengeRecordEntry> lxChallengeRecords = new List<ChallengeRecordEntry>();
        /// <summary>
        /// Holds one flag per entry in lxChallengeRecords, at the same index. A flag is true when
        /// that value beats the stored record or when no record exists.
        /// </summary>
        public List<bool> lbBrokeRecord = new List<bool>();

        /// <summary>
        /// Compared against multiples of Program.game.iFrameRate, so it is read as a count of
        /// frames.
        /// </summary>
        int iTime = 0;
        public void AddTime(int iToAdd)
        {
            if (!bActive)
                return;
            iTime += iToAdd;
        }

        int iDamageReceived = 0;
        public void AddDamageReceive(int iToAdd)
        {
            if (!bActive)
                return;
            iDamageReceived += iToAdd;
        }

        public float fProgress = 0;

        /// <summary>
        /// The byte values rise from C to S, and both the averaging and the total-record check rely
        /// on that order. None has the highest byte of all.
        /// </summary>
        public enum Grade : byte
        {
            C = 0,
            B = 1,
            A = 2,
            S = 3,
            None = 4,
        }

        /// <summary>
        /// IsBetterThan, the serializers and ToString handle only Time_LowerIsBetter and
        /// DamageTaken values; the other two types carry no compared value.
        /// </summary>
        public enum GradeType : byte
        {
            Time_LowerIsBetter = 0,
            Progress = 1,
            DamageTaken = 2,
            Finesse = 3,
        }

        /// <summary>
        /// Meant to run once at the end of a run. It freezes the totals, clears the results of any
        /// earlier call, and reads the local player's journal, so that journal must already be
        /// loaded.
        /// </summary>
        public void CompareResults()
        {
            bActive = false;
            // Clearing both lists first lets a repeated call start over instead of appending a
            // third and fourth entry.
            lxChallengeRecords.Clear();
            lbBrokeRecord.Clear();
            PlayerView xView = Program.GetTheGame().xLocalPlayer;
            //Hardcoded comparisons, be careful.
            if (enChallengeType == ChallangeType.Challenge01_SuperTrials)
            {
                Grade enGrade0 = Grade.C;
                // With a frame rate of 60, the S cutoff is 60 * 60 * 4 = 14400 frames, which is
                // four minutes. A is under six minutes, B under eight, and anything slower is C.
                if (iTime < Program.game.iFrameRate * 60 * 4)
                    enGrade0 = Grade.S;
                else if (iTime < Program.game.iFrameRate * 60 * 6)
                    enGrade0 = Grade.A;
                else if (iTime < Program.game.iFrameRate * 60 * 8)
                    enGrade0 = Grade.B;

                Grade enGrade1 = Grade.C;
                // The damage limits scale with the main character's base max HP at their current
                // level, so a higher level allows more raw damage for the same grade.
                int iBase = Program.game._Player_CalculateBaseMaxHPOfLevel(Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
                // For a base of 500, S allows up to 200 damage, A up to 400 and B up to 600; more
                // is C.
                if(iDamageReceived <= iBase * 0.4f)
                    enGrade1 = Grade.S;
                else if(iDamageReceived <= iBase * 0.8f)
                    enGrade1 = Grade.A;
                else if(iDamageReceived <= iBase * 1.2f)
                    enGrade1 = Grade.B;

                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.Time_LowerIsBetter, enGrade0, iTime));
                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.DamageTaken, enGrade1, iDamageReceived));

                // The time counts as a new record when no record exists yet or the stored time is
                // strictly greater. An equal time does not count.
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[0].iValue > iTime)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
                // Applies the same test to damage, reading the stored entry at index 1.
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[1].iValue > iDamageReceived)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
            }
            else if (enChallengeType == ChallangeType.Challenge03_KingSlime)
            {
                Grade enGrade0 = Grade.C;
                // These cutoffs are fractional minutes: 1.5, 2.5 and 3.5 minutes of frames. The
                // float product is compared against the integer frame count.
                if (iTime < Program.game.iFrameRate * 60 * 1.5f)
                    enGrade0 = Grade.S;
                else if (iTime < Program.game.iFrameRate * 60 * 2.5f)
                    enGrade0 = Grade.A;
                else if (iTime < Program.game.iFrameRate * 60 * 3.5f)
                    enGrade0 = Grade.B;

                Grade enGrade1 = Grade.C;
                // This fight grades damage by fixed numbers instead of HP fractions, and only a
                // run with no damage at all earns S.
                if (iDamageReceived <= 0)
                    enGrade1 = Grade.S;
                else if (iDamageReceived <= 150)
                    enGrade1 = Grade.A;
                else if (iDamageReceived <= 350)
                    enGrade1 = Grade.B;

                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.Time_LowerIsBetter, enGrade0, iTime));
                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.DamageTaken, enGrade1, iDamageReceived));

                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[0].iValue > iTime)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[1].iValue > iDamageReceived)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
            }
            else if (enChallengeType == ChallangeType.Challenge04_Gauntlet02)
            {
                Grade enGrade0 = Grade.C;
                if (iTime < Program.game.iFrameRate * 60 * 4)
                    enGrade0 = Grade.S;
                else if (iTime < Program.game.iFrameRate * 60 * 6)
                    enGrade0 = Grade.A;
                else if (iTime < Program.game.iFrameRate * 60 * 8)
                    enGrade0 = Grade.B;

                Grade enGrade1 = Grade.C;
                int iBase = Program.game._Player_CalculateBaseMaxHPOfLevel(Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
                if (iDamageReceived <= iBase * 0.4f)
                    enGrade1 = Grade.S;
                else if (iDamageReceived <= iBase * 0.8f)
                    enGrade1 = Grade.A;
                else if (iDamageReceived <= iBase * 1.2f)
                    enGrade1 = Grade.B;

                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.Time_LowerIsBetter, enGrade0, iTime));
                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.DamageTaken, enGrade1, iDamageReceived));

                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[0].iValue > iTime)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[1].iValue > iDamageReceived)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
            }
            else if (enChallengeType == ChallangeType.Challenge05_Gauntlet03)
            {
                Grade enGrade0 = Grade.C;
                // Stricter than the other gauntlets: S needs under 4.5 minutes and A under 6.
                if (iTime < Program.game.iFrameRate * 60 * 4.5f)
                    enGrade0 = Grade.S;
                else if (iTime < Program.game.iFrameRate * 60 * 6f)
                    enGrade0 = Grade.A;
                else if (iTime < Program.game.iFrameRate * 60 * 8)
                    enGrade0 = Grade.B;

                Grade enGrade1 = Grade.C;
                int iBase = Program.game._Player_CalculateBaseMaxHPOfLevel(Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
                // Also stricter: for a base of 500, S allows 100 damage, A 225 and B 400.
                if (iDamageReceived <= iBase * 0.2f)
                    enGrade1 = Grade.S;
                else if (iDamageReceived <= iBase * 0.45f)
                    enGrade1 = Grade.A;
                else if (iDamageReceived <= iBase * 0.8f)
                    enGrade1 = Grade.B;

                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.Time_LowerIsBetter, enGrade0, iTime));
                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.DamageTaken, enGrade1, iDamageReceived));

                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[0].iValue > iTime)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[1].iValue > iDamageReceived)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
            }
            else if (enChallengeType == ChallangeType.Challenge06_Gauntlet04)
            {
                Grade enGrade0 = Grade.C;
                // Uses five, seven and nine minute cutoffs. Damage uses the same HP fractions as
                // Challenge01_SuperTrials.
                if (iTime < Program.game.iFrameRate * 60 * 5f)
                    enGrade0 = Grade.S;
                else if (iTime < Program.game.iFrameRate * 60 * 7f)
                    enGrade0 = Grade.A;
                else if (iTime < Program.game.iFrameRate * 60 * 9)
                    enGrade0 = Grade.B;

                Grade enGrade1 = Grade.C;
                int iBase = Program.game._Player_CalculateBaseMaxHPOfLevel(Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
                if (iDamageReceived <= iBase * 0.4f)
                    enGrade1 = Grade.S;
                else if (iDamageReceived <= iBase * 0.8f)
                    enGrade1 = Grade.A;
                else if (iDamageReceived <= iBase * 1.2f)
                    enGrade1 = Grade.B;

                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.Time_LowerIsBetter, enGrade0, iTime));
                lxChallengeRecords.Add(new ChallengeRecordEntry(GradeType.DamageTaken, enGrade1, iDamageReceived));

                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[0].iValue > iTime)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
                if (!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                    xView.xJournalInfo.denxChallengeRecords[enChallengeType].lxSubGrades[1].iValue > iDamageReceived)
                    lbBrokeRecord.Add(true);
                else
                    lbBrokeRecord.Add(false);
            }
            
            //Add all grades and find an average
            int iTotalGradeValue = 0;
            foreach (ChallengeRecordEntry xEntry in lxChallengeRecords)
                iTotalGradeValue += (byte)xEntry.enGradeValue;
            // Integer division truncates. S (3) plus B (1) gives 4 / 2 = 2, which is A, while S
            // plus C gives 3 / 2 = 1, which is B.
            iTotalGradeValue /= lxChallengeRecords.Count;
            enTotalGrade = (Grade)iTotalGradeValue;

            // Only a strictly higher grade byte breaks the total record; an equal grade leaves
            // bBrokeTotalRecord as it was.
            if(!xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType) ||
                (byte)xView.xJournalInfo.denxChallengeRecords[enChallengeType].enTotalGrade < (byte)enTotalGrade)
            {
                // CompareResults only ever sets this to true and never clears it.
                bBrokeTotalRecord = true;
            }
            if(xView.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType))
                enPreviousBest = xView.xJournalInfo.denxChallengeRecords[enChallengeType].enTotalGrade;

            // Holds the new run's result on its own; combining it with the stored record is done
            // by MergeRecords.
            xChallangeRecord = new ChallengeRecord(enTotalGrade, lxChallengeRecords.ToArray());
            // Signals that a finished result is waiting in xChallangeRecord.
            bVictoryToAward = true;
        }

        public bool bVictoryToAward = false;
        public ChallengeRecord xChallangeRecord = null;
        public bool bBrokeTotalRecord = false;

        /// <summary>
        /// Takes the higher of the two total grades and, at each index, the entry IsBetterThan
        /// prefers. The sub-grade array is sized from x1, so x2 needs at least as many entries.
        /// When two values tie, x2's entry is kept.
        /// </summary>
        public static ChallengeRecord MergeRecords(ChallengeRecord x1, ChallengeRecord x2)
        {
            //Taking the best of the total grades and best results for each subgrade.
            Grade enTotalMinimum = Grade.C;
            // Starting from C, the lowest grade, makes these two checks a plain maximum of the two
            // totals.
            if (x1.enTotalGrade > enTotalMinimum)
                enTotalMinimum = x1.enTotalGrade;
            if (x2.enTotalGrade > enTotalMinimum)
                enTotalMinimum = x2.enTotalGrade;

            ChallengeRecordEntry[] axSubGrades = new ChallengeRecordEntry[x1.lxSubGrades.Count];
            for (int i = 0; i < axSubGrades.Length; i++)
                if (IsBetterThan(x1.lxSubGrades[i], x2.lxSubGrades[i]))
                    axSubGrades[i] = x1.lxSubGrades[i];
                else
                    axSubGrades[i] = x2.lxSubGrades[i];

            return new ChallengeRecord(enTotalMinimum, axSubGrades);
        }

        /// <summary>
        /// Returns true only when x1's value is strictly lower and x1's type is time or damage,
        /// where lower is better. Every other type, and any tie, returns false. Only x1's type is
        /// checked.
        /// </summary>
        public static bool IsBetterThan(ChallengeRecordEntry x1, ChallengeRecordEntry x2)
        {
            if (x1.enGradeType == GradeType.Time_LowerIsBetter)
            {
                if (x1.iValue < x2.iValue)
                    return true;
            }
            else if (x1.enGradeType == GradeType.DamageTaken)
                if (x1.iValue < x2.iValue)
                    return true;

            return false;
        }
    }
}
