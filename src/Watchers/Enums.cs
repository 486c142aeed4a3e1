namespace Watchers
{
    /// <summary>Animation direction bytes, named clockwise from up.</summary>
    public static class Enums
    {
        public const byte Clockwise0_Up = 0;
        public const byte Clockwise90_Right = 1;
        public const byte Clockwise180_Bot = 2;
        public const byte Clockwise270_Left = 3;
    }
}
