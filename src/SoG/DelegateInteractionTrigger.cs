using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// A dynamic which will trigger a particular delegate when a player interacts with it
    /// </summary>
    public class DelegateInteractionTrigger : InteractableDynamic
    {
        public InteractionDelegate delToRun;

        public override void Setup()
        {}

        /// <summary>
        /// Optional, not required if for this object someone manually adds a semantic renderable as a child
        /// Sets up information based on a Collider
        /// </summary>
        /// <param name="colInteractCollider"></param>
        /// <param name="delToRun"></param>
        public void SetInfo(Collider colInteractCollider, InteractionDelegate delToRun)
        {
            this.colInteractCollider = colInteractCollider;
            this.delToRun = delToRun;
            // A position that is still zero means nothing placed the object, so it takes the
            // collider's position.
            if (this.xTransform.v2Pos == Vector2.Zero)
                this.xTransform.v2Pos = colInteractCollider.WorldPosition;
        }

        /// <summary>
        /// Optional, not required if for this object manually gives it (in the constructor) a SemanticStatic
        /// Sets up information based on a Collider and animation direction
        /// </summary>
        /// <param name="colInteractCollider"></param>
        /// <param name="delToRun"></param>
        /// <param name="byDir"></param>
        /// <param name="bEnforceDirection"></param>
        public void SetInfo(Collider colInteractCollider, InteractionDelegate delToRun, byte byDir, bool bEnforceDirection = false)
        {
            this.colInteractCollider = colInteractCollider;
            // Directions at or above NumberCommonDirections leave the current animation unchanged.
            if (byDir < (byte)Animation.CommonAnimationDirection.NumberCommonDirections)
                this.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying);
            this.delToRun = delToRun;
            bIsPlate = true;
            this.bEnforceDirection = bEnforceDirection;
        }

        /// <summary>
        /// delToRun must be set through SetInfo or directly before any interaction, since it is
        /// called without a null check.
        /// </summary>
        public override void InteractedWith(PlayerView xView)
        {
            delToRun(xView);
        }

        public delegate void InteractionDelegate(PlayerView xView);
    }
}
