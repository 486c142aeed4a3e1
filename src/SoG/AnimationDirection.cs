namespace SoG
{
    /// <summary>
    /// The four facing directions as an animation stores them in byAnimationDirection.
    /// </summary>
    public static class AnimationDirection
    {
        public const byte Up = 0;
        public const byte Right = 1;
        public const byte Down = 2;
        public const byte Left = 3;
    }
}
