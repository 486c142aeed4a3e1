namespace SoG
{
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>Animation IDs of the player's render component; each set holds one per direction (up, right, down, left).</summary>
        public enum Animations : ushort
        {
            Idle_Up = 0,
            Idle_Right = 1,
            Idle_Down = 2,
            Idle_Left = 3,
        }

        /// <summary>
        /// Animation IDs of the player's stuck, pushing and spawn-hole poses. The stuck poses are
        /// where the first commit's checks look for them: RootedEnd starts the four frozen poses
        /// (2600-2603, YetiAI and the winter hydra's breath freeze no one in them); RootedPlayer's
        /// own set starts at RootedEnd + 7 (held 2607-2610, shaking 2615-2618); the autumn fae's
        /// wind pushes no one from RootedEnd to RootedWalkUp (2600-2618). PushingStart (four
        /// directions), the spawn-hole poses and IdleHorizontal (the idle facing right) are picks.
        /// </summary>
        public enum AzothAnimations : ushort
        {
            PushingStart = 1200,
            IdleHorizontal = Animations.Idle_Right,
            EnterSpawnHole = 1205,
            EnterSpawnHoleWalk = 1206,
            RootedEnd = 2600,
            RootedWalkUp = 2618,
        }
    }
}
