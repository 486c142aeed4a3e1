/*
 * Does nothing on update. It only switches off an NPC owner, making it non-interactable and
 * deactivating all its collider groups, either on outside instruction 0 (which a server relays to
 * clients) or on receiving instruction 0 from the server.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class StaticBehaviour : EnemyBehaviour
    {
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (xOwner is NPC && byInstructionID == 0)
            {
                DisableNPC();
            }
        }
        private void DisableNPC()
        {
            // Callers check xOwner is NPC first, since the as cast yields null for other owners.
            NPC o = xOwner as NPC;
            o.bIsInteractable = false;
            o.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }
        public override void OnGenericOutsideInstruction(int iID)
        {
            if (xOwner is NPC)
            {
                if (iID == 0)
                {
                    DisableNPC();
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendClientInstruction(0);
                    }
                }
            }
        }
        public override void OnUpdate()
        {
        }
    }
}
