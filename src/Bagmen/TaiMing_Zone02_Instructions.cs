namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        /// <summary>Instruction IDs the server relays to clients; OnInstruction handles them by number.</summary>
        public enum NetInstruction : byte
        {
            RaiseWater = 0,
            LowerWater = 1,
            Worm2_SpawnSecondGiantWorm = 2,
            Worm2_SoundStart = 39,
        }

        /// <summary>Instruction IDs the bagman sends to itself.</summary>
        public static class Instruction
        {
            public enum TaiMing_Zone02 : byte
            {
                BallGirlStartAnimation = 28,
            }
        }
    }
}
