namespace SoG
{
    /// <summary>
    /// Standard animation ids of the creature animation sets (10002 and 10003 are the death
    /// flights to the left and to the right).
    /// </summary>
    public static class PlayerOC
    {
        public enum PlayerAnimation : ushort
        {
            Death_Left_Start = 10002,
            Death_Right_Start = 10003,
        }
    }
}
