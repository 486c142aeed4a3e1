namespace Bagmen
{
    /// <summary>Animation IDs used by bagmen for entities whose animation sets are built elsewhere.</summary>
    public static class AnimationIDCodex
    {
        public enum SharedAnimations : ushort { STANDARD_WHITE_PIXEL }
        public enum Boss_Phaseman : ushort { BIG_FLAG_DOWN }
        public enum Boss_Gundam_Hand : ushort { MOVE }
        public enum MtBloom_PoisonFlower : ushort { IDLE }
        public enum Boss_YT_Fred : ushort { IDLE }
        public enum Boss_YT_Teddy : ushort { IDLE }
        public enum VilyaTheSecond : ushort { IDLE }
    }

    /// <summary>Animation directions in the order the animation sets use (up, right, down, left).</summary>
    public static class AnimationState
    {
        public enum AnimationDirections : byte
        {
            EnumAnimationDirections_Up,
            EnumAnimationDirections_Right,
            EnumAnimationDirections_Down,
            EnumAnimationDirections_Left,
        }
    }

    /// <summary>Animation IDs of the glockenspiel griffins.</summary>
    public static class SGrif
    {
        public enum Selector : ushort { Alert, Search }
    }

    /// <summary>Animation IDs of the father in the tomb scenes.</summary>
    public static class Papa
    {
        public enum Animations : ushort { None_Dazed, None_Prayer, Papa__Pray }
    }

    /// <summary>Animation IDs of Zhamla in the tomb scenes.</summary>
    public static class Zhamla
    {
        public enum Animations : ushort { None_Idle }
    }

    /// <summary>Animation IDs named by bagmen for NPCs and players.</summary>
    public enum Animations : ushort { _Archie_RopeFall, _Archie_RopeIdle, _Heavy_Hit_Right_End, _Heavy_Hit_Up_End }

    /// <summary>Animation IDs of NPCs in bagman scenes.</summary>
    public enum B_NPCAnimations : ushort { RobinHood_AlmostCry }

    /// <summary>Instruction IDs sent to bagmen.</summary>
    public static class BagmanCodex
    {
        public static class EventTriggerCommands
        {
            public const byte OpenBlockades = 0;
        }
    }

    /// <summary>Scaling modes for BossRefightBagman.ScaleEnemy.</summary>
    public static class IEnemyScalingMethod
    {
        public static class ScalingMethod
        {
            public const int PLAYER_AVERAGE_LEVEL = 1;
        }
    }
}

namespace SoG
{
    /// <summary>Why a hit may be ignored; the int value is the damage type sent with player damage.</summary>
    public static class HitArchetype
    {
        public enum DamageImmunityReason { NoImmunity }
    }
}
