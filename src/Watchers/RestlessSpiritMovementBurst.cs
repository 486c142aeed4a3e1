/*
 * Pushes a player two units per tick in one animation direction for up to byDuration ticks while
 * keeping the matching animation playing. OnAdd starts the animation once. Each Update replays it,
 * moves the entity, copies the position into v2ServerPos, and ends after byDuration ticks. For the
 * local player the burst ends early once the facing changes or input was seen within the last 60
 * frames. SendViaNetwork sends the direction and duration reliably and in order, with the server
 * also writing the player's number.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class RestlessSpiritMovementBurst : Watcher
    {
        int iCounter;
        PlayerView xPlayerView;
        byte byDirection;
        byte byDuration;

        public RestlessSpiritMovementBurst(PlayerView xViewAffected, byte byDirection, byte byDuration)
        {
            this.xPlayerView = xViewAffected;
            this.byDirection = byDirection;
            this.byDuration = byDuration;
        }

        public void SendViaNetwork()
        {
            // Local-only sessions send nothing.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly) return;

            OutMessage outMsg = Program.game._Network_CreateMessage();
            outMsg.Write(NetworkMessage.MessageTypes.CoopCode);
            outMsg.Write(NetworkMessage.AltCoopCode.PlayerWatcherMassMovementBurst);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) outMsg.Write(this.xPlayerView.xEntity.byPlayerNumberOnServer);

            outMsg.Write(this.byDirection);
            outMsg.Write(this.byDuration);
            Program.game._Network_SendMessage(outMsg, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        public override void OnAdd()
        {
            // SERVER AND CLIENT FUNCTIONALITY
            // --------------------------------

            // Give the player the animation now. Will get overridden by the flight movement, that's why it was wise to put it in the OnAdd().
            this.xPlayerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(4 + this.byDirection), Animation.CancelOptions.IgnoreIfPlaying);
        }

        public override void Update()
        {
            // CLIENT END

            if (this.xPlayerView == CAS.LocalPlayer)
            {
                if (this.xPlayerView.xEntity.byAnimationDirection != this.byDirection || this.xPlayerView.xInputHelper.iFramesWithoutInput < 60)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
            }

            // Animation IDs from 4 onward follow the direction, so byDirection 2 plays animation
            // 6.
            this.xPlayerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(4 + this.byDirection), Animation.CancelOptions.IgnoreIfPlaying);
            this.xPlayerView.xEntity.xTransform.v2Pos += Utility.AnimationDirectionToVector2(this.byDirection) * 2;
            this.xPlayerView.xEntity.xTransform.v2ServerPos = this.xPlayerView.xEntity.xTransform.v2Pos;

            this.iCounter += 1;
            // Counted after the step, so a byDuration of 0 still moves the player once.
            if (this.iCounter >= this.byDuration) this.bToBeDestroyed = true;
        }
    }
}
