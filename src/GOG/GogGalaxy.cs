/*
 * Holds one shared GogGalaxy in the static Instance field, and Init, Update and Exit are all
 * empty. CreateInstance builds a fresh object, overwrites Instance with it and then calls Init on
 * it.
 */
namespace GOG
{
    public class GogGalaxy
    {
        public static bool JoinButtonDisabled = false;
        public static GogGalaxy Instance;
        public bool SignedIn;
        public bool LoggedOn;
        public bool SystemActive;

        public void Init() { }
        public void Update() { }
        public void Exit() { }

        public static void CreateInstance()
        {
            GogGalaxy.Instance = new GogGalaxy();
            GogGalaxy.Instance.Init();
        }
    }
}
