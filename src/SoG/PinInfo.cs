/*
 * Holds the data describing one pin: its type, its name and description text with the fonts used
 * to draw them, its appearance strings, and its sticky and broken flags. The constructor only
 * copies its arguments into fields.
 */
using System;
using System.Security.Cryptography;

using Steamworks;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    /// <summary>
    /// The information that characterizes each pin.
    /// </summary>
    public class PinInfo
    {
        public PinCodex.PinType enType;
        public string sName;
        public string sDescription;
        public string sShape;
        public string sPalette;
        public string sSymbol;
        public bool bSticky;
        public bool bBroken;
        public SpriteFont fontName;
        public SpriteFont fontDescription;

        /// <summary>
        /// The constructor leaves this unset, so it holds the default PinType value until assigned.
        /// </summary>
        public PinCodex.PinType enLibraryDisplay;

        /// <summary>
        /// Constructor
        /// </summary>
        public PinInfo(PinCodex.PinType enType, String sName, string sDescription, string sShape,
            string sSymbol, string sPalette, bool bSticky, bool bBroken,
            SpriteFont fontName, SpriteFont fontDescription)
        {
            this.enType = enType;
            this.sName = sName;
            this.sDescription = sDescription;
            this.sShape = sShape;
            // The parameters take symbol before palette, the reverse of the field order, so
            // callers must pass them in that order.
            this.sSymbol = sSymbol;
            this.sPalette = sPalette;
            this.fontName = fontName;
            this.fontDescription = fontDescription;
            this.bSticky = bSticky;
            this.bBroken = bBroken;
        }
    }
}
