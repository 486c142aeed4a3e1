using SoG;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
    {
        public void UpdateTarget()
        {
            PlayerView view = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
            // The random pick may return null; fall back to the local player so the target is
            // never null.
            if (view == null)
                view = CAS.LocalPlayer;

            xPlayerLockedOnto = view.xEntity;
            this.SendClientInstruction(17, new float[]{view.xEntity.byPlayerNumberOnServer});
        }

        public override void OnClientUpdate()
        {
            // Until an instruction names a target, clients aim at their own player.
            if (xPlayerLockedOnto == null)
                xPlayerLockedOnto = CAS.LocalPlayer.xEntity;

            this.OnUpdate();
            // Runs a second update each client tick while the cover delay counts down, one step
            // per tick. Setting bInCatchUpUpdate during the extra pass stops any nested OnClientUpdate from
            // doubling it again.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                this.OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
    }
}
