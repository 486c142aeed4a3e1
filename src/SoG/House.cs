namespace SoG
{
    public class House
    {
        public class DoorWay
        {
        }

        public class HousingSlot
        {
        }
    }
}
