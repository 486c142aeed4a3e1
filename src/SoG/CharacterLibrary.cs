/*
 * Declares an empty CharacterLibrary class in the SoG namespace.
 */
namespace SoG
{
    public class CharacterLibrary
    {
    }
}
