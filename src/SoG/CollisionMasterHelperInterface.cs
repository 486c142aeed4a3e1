namespace SoG
{
    /// <summary>
    /// Collision layer numbers named by callers of the collision master (30 is the static block
    /// layer that ray casts test against).
    /// </summary>
    public class CollisionMasterHelperInterface
    {
        public enum CollisionLayers
        {
            StaticBlock = 30,
        }
    }
}
