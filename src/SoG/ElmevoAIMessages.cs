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
    }
}
