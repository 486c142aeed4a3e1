namespace SoG
{
    public partial class ItemCodex
    {
        /// <summary>
        /// The catalogue entry of an item type, built once and then served from the cache.
        /// </summary>
        public static ItemDescription GetItemDescription(ItemTypes enType)
        {
            return GetItemDescription_PostSpecial(enType);
        }
    }
}
