namespace SoG
{
    /// <summary>Phase-shift values of PlayerEntity.byLightShiftDir.</summary>
    public static class Phasing
    {
        public enum ShiftDirection : byte
        {
            /// <summary>Set by PhaseShiftCrash while the player reassembles; a further hit does not crash again.</summary>
            Teleport = 6,
        }
    }
}
