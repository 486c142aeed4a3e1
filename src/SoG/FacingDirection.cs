namespace SoG
{
    /// <summary>The four facings, in the animation direction order (0 = Up, 1 = Right, 2 = Down, 3 = Left).</summary>
    public enum FacingDirection
    {
        Up,
        Right,
        Down,
        Left,
    }
}
