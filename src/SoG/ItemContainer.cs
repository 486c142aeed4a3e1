/*
 * Declares an empty item container type with no fields or behavior.
 */
namespace SoG
{
    public class ItemContainer
    {
    }
}
