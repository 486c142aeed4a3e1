/*
 * Declares an empty public class with no fields or methods.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class EquipmentAssets
    {
    }
}
