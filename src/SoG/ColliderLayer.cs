namespace SoG
{
    /// <summary>
    /// Bit numbers of the movement collision layers: the level height layers (1 to 3 in the
    /// level data), two spare layers that bosses move entities onto, and bit 30, the blocking
    /// layer that line-of-sight ray casts test against.
    /// </summary>
    public enum ColliderLayer
    {
        Layer1 = 1,
        RoomOpenBlock = 16,
        Offset1 = 20,
        Offset2 = 21,
        _GiantObstacle = 21,
        BlockAll = 30,
        NonPassThruBarrier = BlockAll,
        Top_Blocking = 31,
    }
}
