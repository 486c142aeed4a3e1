namespace SoG
{
    /// <summary>Animation keys of unique dynamic environment objects; 0 is each one's resting animation.</summary>
    public static class DynEnvUAni
    {
        public static class _Unique_FlyingTemple_BulletHellFirecrystal
        {
            public const ushort Glow = 1, GlowFire = 2;
        }

        public static class _Unique_Housing_HangedShiidu
        {
            public const ushort HangIn = 1;
        }

        public static class _Unique_TaiMing_Shiidu
        {
            public const ushort BeingCaught = 1;
        }

        public static class _Unique_TaiMing_Zone03_ShiiduMonter
        {
            public const ushort Lift_Awake = 1, Laying = 2, PhaseTransition = 3, FadeOut = 4;
            /// <summary>The intact facings run from 10 (even: awake, odd: asleep) up to IntactPhase2_AwakeSleep.</summary>
            public const ushort Intact_Awake = 10, IntactPhase2_AwakeSleep = 49;
        }
    }
}
