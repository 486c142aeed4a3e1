namespace SoG
{
    /// <summary>
    /// Game1.Log(text): adds a line to the debug log. An extension rather than a member, so that
    /// Log inside Game1 still names the Log class.
    /// </summary>
    public static class Game1LogExtension
    {
        public static void Log(this Game1 xGame, string sLine)
        {
            SoG.Log.AddLine(sLine);
        }
    }
}
