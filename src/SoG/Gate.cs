/*
 * Controls a gate whose closed state is the active flag of its movement collider. Close turns the
 * collider on at once and plays the closing animation. Open only plays the opening animation; the
 * collider is switched off later, when that animation fires a callback event whose first value is
 * 0. Each method sends an instruction code, 1 for close and 0 for open, and OnNetworkInstruction
 * maps those codes back to the same calls.
 */
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    //Class used to control the doors in dungeons
    public class Gate : DynamicEnvironment
    {
        /// <summary>Animation IDs of a gate: Close plays 3 and Open plays 1.</summary>
        public enum GateAnimation : ushort { Closed, Opening, Open, Closing, Rattle }

        public bool IsClosed
        {
            // Reads the collider, so a gate counts as closed until the opening animation's
            // callback has run.
            get { return xCollisionComponent.xMovementCollider.bIsActive; }
        }

        virtual public void Close()
        {
            if (IsClosed)
            {
                return;
            }
            else
            {
                xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                SendNetworkInstruction(1);
            }
        }
        virtual public void Open()
        {
            if (!IsClosed)
            {
                return;
            }
            else
            {
                // The collider stays active here; DeActivateCollider is called later from
                // OnAnimationCallback.
                xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                SendNetworkInstruction(0);
            }
        }
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Open();
            }
            else if (p_af[0] == 1)
            {
                Close();
            }
        }
        public void SetCollider(Collider cCol)
        {
            // Swaps in a new movement collider. The old one is unregistered first, and the new one
            // is flagged large without static knockback and registered as static.
            Program.game.xCollisionMaster.UnregisterCollider(xCollisionComponent.xMovementCollider);

            xCollisionComponent.xMovementCollider = cCol;
            xCollisionComponent.xMovementCollider.bIsLarge = true;
            xCollisionComponent.xMovementCollider.bStaticKnockback = false;
            Program.game.xCollisionMaster.RegisterStaticCollider(xCollisionComponent.xMovementCollider);
        }
        public void DeActivateCollider()
        {
            if (enType == DynamicEnvironmentCodex.ObjectTypes.Gate_Desert_MathGate)
            {
                // The math gate is also drawn lower, at virtual height -10.
                xRenderComponent.fVirtualHeight = -10;
            }
            xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                DeActivateCollider();
            }
        }



    }
}
