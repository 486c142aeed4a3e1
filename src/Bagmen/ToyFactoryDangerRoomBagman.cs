using SoG;

namespace Bagmen
{
    /// <summary>
    /// Room bagman of the toy factory danger room (the treadmill and steam cannon corridor), kept in slot 0.
    /// </summary>
    public class ToyFactoryDangerRoomBagman : Bagman
    {
    }
}
