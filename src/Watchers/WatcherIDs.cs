namespace Watchers
{
    /// <summary>Animation IDs of the twilight eyes.</summary>
    public enum TwilightEyeStates : ushort { Closed, Opening }
}

namespace SoG
{
    /// <summary>Animation IDs of player sprite sets played by watchers.</summary>
    public enum SpriteName : ushort { Heroes_Action_Eat, Heroes_Action_Eat_Gobble, Heroes_Action_Eat_GobbleLoop, Heroes_Action_Eat_StopEating, Heroes_Action_Eat_StopGobble }

    /// <summary>Message type bytes of requests wrapped in message 253.</summary>
    public static class MessageCodex
    {
        public enum exGenericRequests : byte { PlayGenericEntityRelatedNetworkedAnimation = 132 }
    }
}

namespace Behaviours
{
    /// <summary>Animation ID and frame range of the guardian's countdown explosion.</summary>
    public static class BalloonGuardianAI
    {
        public enum BalloonGuardian_AnimType { CountdownBoom }
        public enum BalloonGuardian_AnimFrame { CountdownBoom_Start, CountdownBoom_End }
    }
}
