/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
namespace WelriTra
{
    public class ClassName
{
    public ClassName ()
    {
     }
}
}
