/*
 * Runs this enemy's per-frame update on a client. While a network delay is known and a ghost
 * offset is pending, it adds a ghost image and slides the render offset back to zero over
 * iWorstNetworkDelay frames. It then runs the normal update, plus one extra catch-up update per
 * frame while delay remains to cover.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;
using SoG;
using Steamworks;

#endregion

namespace Behaviours {
    public partial class ElmevoAI : EnemyBehaviour {
        public override void OnClientUpdate() {
            if (iWorstNetworkDelay > 0 && v2ClientGhostMovement_SourceOffset != Vector2.Zero) {
                Game1 game      = Program.game;
                float fGhostTimer = .4f;
                game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos,xOwner.xRenderComponent,0.030f,fGhostTimer,0f));

                // With a delay of 4, counters 0 to 3 give 100%, 75%, 50% and 25% of the source
                // offset.
                xOwner.xRenderComponent.v2OffsetRenderPos =
                    Vector2.Lerp(v2ClientGhostMovement_SourceOffset, Vector2.Zero,iClientGhostMovement_Counter/(float)iWorstNetworkDelay);
                iClientGhostMovement_Counter++;

                // On the last step the offset snaps to zero, ending the ghost slide.
                if (iClientGhostMovement_Counter == iWorstNetworkDelay) {
                    iClientGhostMovement_Counter           = 0;
                    v2ClientGhostMovement_SourceOffset = Vector2.Zero;
                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }

            OnUpdate();
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate) 
            {
                // While the flag is true, this catch-up branch cannot start again.
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
    }
}
