namespace Behaviours
{
    /// <summary>
    /// Animation ids of the mushrooms (same layout as Enemy.AnimationCatalogue).
    /// </summary>
    public static class Shroom
    {
        public enum Animations : ushort
        {
            Move_Down = 4,
            Attack_Down = 12,
            Death = 16
        }
    }

    /// <summary>
    /// Animation ids shared by the frostlings (same layout as Enemy.AnimationCatalogue).
    /// </summary>
    public static class Constants
    {
        public enum Animation : ushort
        {
            Ice_Enemy_Walk = 4
        }
    }
}
