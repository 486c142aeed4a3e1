namespace SoG
{
    public partial class RenderMaster
    {
        /// <summary>
        /// The layers a render component can be registered in, from the back to the front.
        /// Unregistered leaves the choice to the one registering; DoNotRegister registers nowhere.
        /// </summary>
        public enum SubRenderLayer
        {
            Background,
            Parallax,
            ShadowLayer,
            BelowSorted,
            Sorted,
            AboveSorted,
            AboveAll,
            GUI,
            Unregistered,
            DoNotRegister,
        }

        /// <summary>
        /// The look the playfield is drawn with: the standard one, a season, or a special pass.
        /// Sent and saved as a byte; None (0) is the unset value that restricts nothing.
        /// </summary>
        public enum PlayfieldRenderPass : byte
        {
            None = 0,
            Standard = 1,
            Season_Summer = 2,
            Season_Fall = 3,
            Season_Winter = 4,
            Season_Spring = 5,
            Season_Mixed = 6,
            Season_Darkworld = 7,
            Season_GodsGraveyard = 8,
            Halloween = 9,
            FreezeEffect = 10,
            Underwater = 11,
            Special_Mirror = 12,
            BehindDynamicEnvironment = 13,
            Below1 = 14,
            Below2 = 15,

            Nothing = None,
            Undefined = None,
            ALL = None,
            Normal = Standard,
            Default = Standard,
            Season_Autumn = Season_Fall,
            Autumn = Season_Fall,
            Winter = Season_Winter,
        }
    }
}
