namespace SoG
{
    public static class Enums
    {
        /// <summary>
        /// Player animation ids of the dueling swings, from the first swing to the finisher (no
        /// other player animation lies in this range).
        /// </summary>
        public enum PlayerAnimationType : ushort
        {
            DuelingSwingDownAttack = 1300,
            DuelingStabDown_Finisher = 1301,
        }
    }
}
