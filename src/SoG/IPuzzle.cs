/*
 * Defines a base class for puzzles that holds an identifier from the PuzzleID list and a solved
 * flag. It also offers four virtual hooks: Solve, which sets the flag, and Reset, Update and
 * SetAsSolved, which do nothing here. Subclasses override these hooks for their own rules.
 */
namespace SoG
{
    /// <summary>
    /// Interface for a puzzle.
    /// </summary>
    public class IPuzzle
    {
        /// <summary>
        /// Backed by ushort, and numbered from 0 in declaration order. Adding or removing an entry
        /// in the middle shifts the numeric value of every entry after it.
        /// </summary>
        public enum PuzzleID : ushort
        {
            FirstTestPuzzle,
            FirstTrialPuzzle,
            SecondTrialPuzzle,
            ThirdTrialPuzzle,
            NormalPuzzle8x4_01,
            FlyingTemple_MirrorTestPuzzle,
            ToyFactory_DalbedexPuzzle,
            WinterlandOptional_Snowcave,
            MountBloom_TestMirrorStuff,
            MountBloom_TestMirrorStuffVersionTwo,
            MountBloom_TestMirrorStuffVersionThree,
            MountBloom_SparkFiestaThreeSpaceMirror,
            TaiMing_PuzzleCave_PhaseShiftPresent,
            TaiMing_PuzzleCave_PhaseShiftPast,
            TaiMing_PuzzleCave_PhaseShiftPresent_V2,
            TaiMing_PuzzleCave_PhaseShiftPast_V2,
            TaiMing_SillyEmbassyBlockingPuzzle,
            Desert_Map1MirrorFiesta,
            GhostShip_FirstFjantPuzzle,
            GhostShip_DeceitPuzzle,
            RogueLikeBoxPuzzle01,
            RogueLikeBoxPuzzle02,
            RogueLikeBoxPuzzle03,
            RogueLikeBoxPuzzle04,
            MK2_RogueLikeChallengeBlock_01,
            MK2_RogueLikeChallengeBlock_02,
            MK2_RogueLikeChallengeBlock_03,
            _SokobanPuzzle,
            _TrainBoxPuzzle,
        }
        /// <summary>
        /// Identifies which puzzle from the list above this instance is.
        /// </summary>
        public PuzzleID enID;

        public bool bSolved = false;

        /// <summary>
        /// Overrides that replace this method without calling base must set bSolved themselves, or
        /// the puzzle stays unsolved.
        /// </summary>
        public virtual void Solve()
        {
            this.bSolved = true;
        }
        /// <summary>
        /// Empty default; subclasses that keep state override it to restore their start condition.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void SetAsSolved()
        {
        }
    }
}
