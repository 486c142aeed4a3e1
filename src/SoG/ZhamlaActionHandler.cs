/*
 * Holds only enums: byte-sized instruction codes numbered implicitly from zero in declaration
 * order, and ushort animation ids with explicitly assigned values.
 */
namespace Behaviours
{
    /// <summary>
    /// Orders the frosty Zhamla sends to its copies on the clients.
    /// </summary>
    public static class ZhamlaActionHandler
    {
        /// <summary>
        /// Kill is 0 and EndRage is 19 by position, so inserting or reordering members changes
        /// every later code.
        /// </summary>
        public enum InstructToClient : byte
        {
            Kill,
            ChangeTarget,
            GoForNormalAttack,
            NormalAttack,
            StandardAtt_GO,
            SpecialAttack_GO,
            ChargeToTarget_Prepare,
            ChargeStart_GO_HUURRR,
            ChargeCrash,
            ChargeDrasticCrash,
            JumpToTarget_Prepare,
            JumpToTarget_Go_Makeup,
            PrepareMegaJump,
            GoInRolling,
            SpawnIceSeeds,
            FrozenFloorID,
            IntroToBossFight,
            StartRageMakeup,
            REALLYEnrage,
            EndRage
        }
    }

    /// <summary>
    /// Animation ids named by several behaviours.
    /// </summary>
    public static class AnimationMaster
    {
        /// <summary>
        /// Values are set explicitly here, so reordering members keeps their ids.
        /// </summary>
        public enum AnimationIDs : ushort
        {
            EnemyMedDeathInt0 = 16,
            EnemyMedDeathInt45 = 17
        }
        public enum Dalbedex : ushort
        {
            Stand_Forward_S = 0,
            Stand_BackToMe_S = 1
        }
    }
}
