namespace LevelLoading
{
    /// <summary>
    /// Path pieces shared by the zone art paths of the level blueprints.
    /// </summary>
    public static class Filepaths
    {
        public const string zoneArtOffset = "/";
    }
}
