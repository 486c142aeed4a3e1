namespace Behaviours
{
    public partial class ElmevoAI
    {
        /// <summary>
        /// Instructions the server sends to clients; the value is the instruction number that
        /// InstructionsFromServer handles (the LogNNN part).
        /// </summary>
        public enum AIMessAction : byte
        {
            UpdateAIState = 3,
            ActB_Log008_ChaseAndAttack = 8,
            ActB_Log009_AttackOnSpot = 9,
            ActB_Log010_LaunchDalbedexOHKill = 10,
            ActB_Log011_LaunchDalbedexOHKillWithDash = 11,
            ActB_Log012_LaunchFireTornado = 12,
            ActB_Log026_LaunchInterlacedSmash = 26,
            ActB_Log027_LaunchSoloCornerLaserPalm = 27,
            ActB_Log028_LaunchLaserPalmFan = 28,
            ActB_Log029_LaunchLaalmOpenForward = 29,
            ActB_Log030_LaunchFingerGun = 30,
            ActB_Log031_LaunchSmashPlayer = 31,
            ActB_Log032_LaunchSmashPosition = 32,
            ActB_Log033_LaunchTripleSmash = 33,
            ActB_Log035_EnterSmashSlidePattern = 35,
            ActA_Log036_EnterFaceLaserPatt = 36,
            ActB_Log044_LaunchSkyHighSpears = 44,
            ActB_Log047_LaunchSmallCentralLaserSmash = 47
        }

        /// <summary>Standing instructions to clients (1 carries the worst client delay).</summary>
        public enum SoG_Instructions : byte
        {
            Permanent_DelayInfo = 1,
        }

        /// <summary>
        /// Purely visual instructions, numbered after the action instructions; clients with no
        /// handler for one skip it.
        /// </summary>
        public enum SoG_GFX : byte
        {
            AnimElmevo_LaughingTaunt_CounterAttack = 48,
        }

        /// <summary>Opcodes of the boss's own network messages (OnAdvancedNetworkMessage).</summary>
        public enum SoG_EnemyAction : byte
        {
            Small_LaughingTaunt_PerfectGuarded = 6,
        }
    }
}
