using SoG;

namespace Bagmen
{
    /// <summary>
    /// Room bagman of the toy factory battle room, kept in slot 0 so the room's instructions reach it.
    /// </summary>
    public class ToyFactoryBattleRoomBagman : Bagman
    {
    }
}
