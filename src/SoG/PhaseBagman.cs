namespace SoG
{
    /// <summary>
    /// Bagman slots and instruction numbers of the staged boss fights: the mimic battle bagman sits
    /// in slot 1, and its instruction 1 moves the fight on once a stage's boss is over.
    /// </summary>
    public static class PhaseBagman
    {
        public enum PhaseBagmen : byte
        {
            Boss_A_B_Tests = 1,
        }

        public enum BagmanMessages : byte
        {
            BossOver = 1,
        }
    }
}
