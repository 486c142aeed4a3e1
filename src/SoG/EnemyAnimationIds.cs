namespace Behaviours
{
    /// <summary>
    /// Animation ids of the mushrooms: the hops at a target (4 up to 7 left, the "Shroom" attack
    /// category), the reel after a hit or a shield (8 + facing, as ShroomAI's server instruction 6
    /// and the pumpkin's twin code have it) and the death.
    /// </summary>
    public static class Shroom
    {
        public enum Animations : ushort
        {
            Move_Down = 4,
            Attack_Down = 8,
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
