namespace SoG
{
    /// <summary>
    /// A dynamic able to perform an interaction with a player when the player intersects with its interaction collider
    /// </summary>
    public class InteractableDynamic : DynamicEnvironment
    {
        /// <summary>
        /// Area a player must overlap to trigger InteractedWith.
        /// </summary>
        public Collider colInteractCollider;
        public bool bIsPlate;
        public bool bEnforceDirection;

        public InteractableDynamic()
            : base()
        {
            this.enCategory = DynamicEnvironmentCodex.ObjectCategories.Interactable;
        }

        /// <summary>
        /// Called when a player interacts with the dynamic
        /// </summary>
        /// <param name="xView"></param>
        public virtual void InteractedWith(PlayerView xView)
        { }
    }
}
