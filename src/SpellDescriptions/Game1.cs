/*
 * Declares an XNA Game subclass with an empty constructor, so it adds nothing beyond what the
 * framework base class provides.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpellDescriptions
{
    public class Game1: Microsoft.Xna.Framework.Game
    {
        public Game1()
        {
        }
    }
}
