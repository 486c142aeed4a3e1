namespace SoG
{
    /// <summary>
    /// Animation ids of the two-handed weapon attacks; the "TwoHanded" attack phases are keyed by them.
    /// Each group runs up, right, down, left.
    /// </summary>
    public enum UberCode : ushort
    {
        two_handed_base1 = 200, two_handed_base2, two_handed_base3, two_handed_base4,
        two_handed_heavy1 = 204, two_handed_heavy2, two_handed_heavy3, two_handed_heavy4,
        two_handed_upward_combo1 = 208, two_handed_upward_combo2, two_handed_upward_combo3, two_handed_upward_combo4,
        two_handed_downward_combo1 = 212, two_handed_downward_combo2, two_handed_downward_combo3, two_handed_downward_combo4,
        two_handed_leaping1 = 216, two_handed_leaping2, two_handed_leaping3, two_handed_leaping4,
        two_handed_super1 = 280, two_handed_super2, two_handed_super3, two_handed_super4,
        two_handed_superflip1 = 284, two_handed_superflip2, two_handed_superflip3, two_handed_superflip4,
    }

    /// <summary>Attack animation ids of the monkey enemy.</summary>
    public static class Monkey
    {
        public enum FRAMETYPES : ushort
        {
            ATTACKUP = 8, ATTACKRIGHT, ATTACKDOWN, ATTACKLEFT,
            SHOOTUP = 32, SHOOTRIGHT, SHOOTDOWN, SHOOTLEFT,
        }
    }

    /// <summary>Attack animation ids of the season knight.</summary>
    public static class SummerKnight
    {
        public enum FRAMETYPES : ushort
        {
            ATTACKUP = 8, ATTACKRIGHT, ATTACKDOWN, ATTACKLEFT,
            HEAVYATTACKUP = 28, HEAVYATTACKRIGHT, HEAVYATTACKDOWN, HEAVYATTACKLEFT,
            HEAVYEXTENDEDATTACKUP = 36, HEAVYEXTENDEDATTACKRIGHT, HEAVYEXTENDEDATTACKDOWN, HEAVYEXTENDEDATTACKLEFT,
        }
    }

    /// <summary>Attack animation ids of the trick-or-treat monster.</summary>
    public static class TrickTreat
    {
        public enum FRAMETYPES : ushort
        {
            ATTACKUP = 8, ATTACKRIGHT, ATTACKDOWN, ATTACKLEFT,
        }
    }

    /// <summary>Attack animation ids of Freddi.</summary>
    public static class Freddi
    {
        public enum FRAMETYPES : ushort
        {
            ATTACKUP = 16, ATTACKRIGHT, ATTACKDOWN, ATTACKLEFT,
        }
    }

    /// <summary>Attack animation ids of the pumpkin enemy.</summary>
    public static class Pumpkin
    {
        public enum FRAMETYPES : ushort
        {
            ATTACKUP = 4, ATTACKRIGHT, ATTACKDOWN, ATTACKLEFT,
        }
    }

    /// <summary>Animation ids of the generic enemy bullet.</summary>
    public enum GenericBullets : ushort
    {
        Normal = 0,
    }

    /// <summary>Animation ids of the pressure plates of PuzzleTriggers; 0 is the plate at rest.</summary>
    public enum PuzzlePlateAnimations : ushort
    {
        Idle = 0,
        GetDown = 1,
        Stand = 2,
        GetUp = 3,
    }

    /// <summary>Animation ids of enemy-made objects.</summary>
    public static class ObjectEnemyANI
    {
        public enum _Enemy_SpellPhaseMan_RedSquare : ushort
        {
            Idle = 0,
        }
    }
}
