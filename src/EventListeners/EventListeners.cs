/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
namespace EventListeners
{
    public class EventListeners
    {
        public EventListeners()
        {
        }
    }
}
