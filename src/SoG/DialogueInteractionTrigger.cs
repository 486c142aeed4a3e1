using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// A dynamic which will trigger a particular dialogue when a player interacts with it
    /// </summary>
    public class DialogueInteractionTrigger : InteractableDynamic
    {
        public string sDialogueID;
        public string sRegionID = "";


        public override void Setup()
        {
        }

        /// <summary>
        /// Optional, not required if for this object someone manually adds a semantic renderable as a child
        /// Sets up information based on a Collider
        /// </summary>
        /// <param name="colInteractCollider"></param>
        /// <param name="sDialogueID"></param>
        public void SetInfo(Collider colInteractCollider, string sDialogueID)
        {
            this.colInteractCollider = colInteractCollider;
            this.sDialogueID = sDialogueID;
            if (this.xTransform.v2Pos == Vector2.Zero)
                this.xTransform.v2Pos = colInteractCollider.WorldPosition;
        }

        /// <summary>
        /// Optional, not required if for this object manually gives it (in the constructor) a SemanticStatic
        /// Sets up information based on a Collider and animation direction
        /// </summary>
        /// <param name="colInteractCollider"></param>
        /// <param name="sDialogueID"></param>
        /// <param name="byDir"></param>
        /// <param name="bEnforceDirection"></param>
        /// <param name="sRegionID"></param>
        public void SetInfo(Collider colInteractCollider, string sDialogueID, byte byDir, bool bEnforceDirection = false, string sRegionID = "")
        {
            // Unlike the delegate version, this always moves the object onto the collider.
            this.xTransform.SetBoth(colInteractCollider.WorldPosition);
            this.colInteractCollider = colInteractCollider;
            // Uses <, so a value equal to NumberCommonDirections is not passed to
            // SwitchAnimation.
            if (byDir < (byte)Animation.CommonAnimationDirection.NumberCommonDirections)
                this.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying);
            this.sDialogueID = sDialogueID;
            bIsPlate = true;
            this.bEnforceDirection = bEnforceDirection;
            this.sRegionID = sRegionID;
        }

        public override void InteractedWith(PlayerView xView)
        {
            Program.game._Dialogue_EnterWorldDialogue(sDialogueID, false, sRegionID);
        }
    }
}
