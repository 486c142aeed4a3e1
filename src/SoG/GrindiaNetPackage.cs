using Steamworks;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG.PlayerMessagePackage;

namespace SoG
{
    /// <summary>
    /// The Grindia Net Package is the base class network packages are transmitted in
    /// </summary>
    public class GrindiaNetPackage
    {
        /// <summary>
        /// This byte determines how the pack is parsed
        /// </summary>
        public byte byHeaderByte;
    }
}
