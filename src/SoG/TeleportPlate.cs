using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Dynamic to automatically handle the display of a teleport plate
    /// </summary>
    public class TeleportPlate : DynamicEnvironment
    {
        /// <summary>
        /// Draws the plate below sorted objects so players appear on top of it.
        /// </summary>
        public override void Setup()
        {
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(this.xRenderComponent);
        }
    }
}
