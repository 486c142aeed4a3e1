namespace SoG
{
    /// <summary>
    /// Names shared by the world's entities: the four facings in animation direction order, and
    /// None (4) for no direction.
    /// </summary>
    public static class Entity
    {
        public enum Direction : byte
        {
            Up,
            Right,
            Down,
            Left,
            None,
        }
    }
}
