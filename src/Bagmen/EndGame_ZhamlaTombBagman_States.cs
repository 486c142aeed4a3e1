namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        /// <summary>
        /// Named steps of the end game set by OnInstruction. They lie above the numbered states
        /// that Update plays, so setting one stops those.
        /// </summary>
        public enum EndGameStates
        {
            DadRiseUpTransition = 200,
            DadRiseUpDialogue1,
            BishopA_Idle,
            BishopB_Idle,
            BishopC_Idle,
            BishopD_Idle,
            CamShiftComputerScreen_Part1a,
            CamShiftComputerScreen_Confirm,
            ElmevoBeam_Preparation_TimeFreeze,
            ElmevoBeam_PreparationAnim,
            ElmevoBeam_OrbsFormBeam,
            BadEnding,
        }
    }
}
