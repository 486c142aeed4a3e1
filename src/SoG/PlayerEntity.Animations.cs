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
        /// Animation IDs of the player's stuck, pushing and spawn-hole poses. RootedEnd starts four
        /// directional poses; RootedPlayer's own set starts at RootedEnd + 7 and spans 13 IDs.
        /// </summary>
        public enum AzothAnimations : ushort
        {
            PushingStart = 1200,
            IdleHorizontal = 1204,
            EnterSpawnHole = 1205,
            EnterSpawnHoleWalk = 1206,
            RootedEnd = 1210,
            RootedWalkUp = 1216,
        }
    }
}
