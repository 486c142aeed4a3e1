namespace SoG
{
    /// <summary>
    /// Animation ids of the aquarium creatures, and the values their animation events carry.
    /// Fish ids below 10 face left, from 10 up face right.
    /// </summary>
    public static class AnimSeqCodex
    {
        public enum TheAnimSeq : ushort
        {
            FISH_Swim = 0,
            FISH_SwimUp = 1,
            FISH_RightTurn = 2,
            FISH_R_Swim = 10,
            FISH_R_SwimUp = 11,
            FISH_LeftTurn = 12,

            CRABBY_Idle = 0,
            CRABBY_Walk = 1,

            SQUID_SwimLeft = 0,
            SQUID_SwimRight = 1,
            SQUID_TurnLeft = 2,
            SQUID_TurnRight = 3,
        }

        public enum AnimationEvents
        {
            ReachFishTarget,
            WakeUpFishAfter,
            FishTakeBreath,
            FishCommitToDirection,
        }
    }
}
