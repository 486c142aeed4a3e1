namespace SoG
{
    public class Item : IEntity
    {
        public enum ItemInstanceType
        {
            Interactable,
            Coin,
            Orb,
        }
    }
}
