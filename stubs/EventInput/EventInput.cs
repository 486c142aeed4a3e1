// Stand-in for the EventInput text-entry helper: typed characters come from MonoGame's GameWindow.TextInput.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace EventInput
{
    public class CharacterEventArgs : EventArgs
    {
        public char Character { get; private set; }
        public bool AltPressed { get; private set; }

        public CharacterEventArgs(char cCharacter, bool bAltPressed)
        {
            Character = cCharacter;
            AltPressed = bAltPressed;
        }
    }

    public class KeyEventArgs : EventArgs
    {
        public Keys KeyCode { get; private set; }

        public KeyEventArgs(Keys enKey)
        {
            KeyCode = enKey;
        }
    }

    public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);

    public static class EventInput
    {
        public static event CharEnteredHandler CharEntered;

        /// <summary>Starts passing the window's typed characters to CharEntered.</summary>
        public static void Initialize(GameWindow xWindow)
        {
            xWindow.TextInput += (sender, e) =>
            {
                KeyboardState xKeys = Keyboard.GetState();
                bool bAlt = xKeys.IsKeyDown(Keys.LeftAlt) || xKeys.IsKeyDown(Keys.RightAlt);
                CharEntered?.Invoke(sender, new CharacterEventArgs(e.Character, bAlt));
            };
        }
    }
}
