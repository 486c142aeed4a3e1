namespace SoG
{
    /// <summary>Named values the menus compare against.</summary>
    public static class Const
    {
        public static class ClientJoin
        {
            /// <summary>The join page while the player still picks how to connect.</summary>
            public const GlobalData.MainMenu.ClientJoinLevel CollectingConnectionMethodSelection = GlobalData.MainMenu.ClientJoinLevel.EnterIP;
        }
    }
}
