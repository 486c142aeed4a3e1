namespace Bagmen
{
    /// <summary>
    /// Entity master slots of bagmen that are looked up by slot. The room gate bag sits in slot 2,
    /// as the season change scene registers it, next to the season bagman in slot 0.
    /// </summary>
    public enum IDs : byte
    {
        OpenGatesAtEnemyClear = 2,
        OpenGatesAtRoomClear = OpenGatesAtEnemyClear,
    }
}
