/*
 * Exposes the render camera size as constants on Program.
 */
namespace SoG
{
    static partial class Program
    {
        public const int CameraWidth = RenderMaster.CameraWidth;
        public const int CameraHeight = RenderMaster.CameraHeight;
    }
}
