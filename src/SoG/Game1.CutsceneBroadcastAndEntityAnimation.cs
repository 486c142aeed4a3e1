/*
 * Sends cutscene start and end notices from the server to remote players, and switches an entity's
 * animation according to its entity type. Both senders loop over dixPlayers, skip the local
 * player, and give each remote player its own message. Each message starts with a one-byte
 * subheader and goes out on StateStuff_4 as ReliableOrdered, so these notices arrive in the order
 * they were sent. The end broadcast first calls OnRelease on the cutscene master and then sends
 * nothing if the cutscene names a zone to move to at its end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void _Cutscene_ServerBroadcastEnd()
        {
            xCutsceneMaster.OnRelease();
            // When the active cutscene names a zone to move to at its end, the method returns here
            // and no CutsceneResponse is sent.
            if (xCutsceneMaster.xActiveCutscene.enZoneToAtEnd != Level.ZoneEnum.None)
                return;
            foreach (PlayerView kvp in dixPlayers.Values)
            {
                // The local player is not a remote peer, so only the other players get the
                // message.
                if (kvp == xLocalPlayer)
                    continue;
                byte iSubHead = NetworkMessage.MessageTypes.CutsceneResponse;
                OutMessage xMessage = _Network_CreateMessage();
                xMessage.Write(iSubHead);
                _Network_SendMessage(xMessage, kvp, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
        }
        public void _Cutscene_ServerSendBeginRequest(CutsceneLibrary.CutsceneID enID)
        {
            foreach (PlayerView kvp in dixPlayers.Values)
            {
                if (kvp == xLocalPlayer)
                    continue;
                byte iSubHead = NetworkMessage.MessageTypes.InCutscene;
                OutMessage xMessage = _Network_CreateMessage();
                xMessage.Write(iSubHead);
                // The cutscene ID goes after the subheader as an int, so a receiver must read the
                // byte first and then the int.
                xMessage.Write((int)enID);
                _Network_SendMessage(xMessage, kvp, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
        }
        /// <summary>
        /// A null entity returns at once, and entity types other than the four handled here keep
        /// their current animation.
        /// </summary>
        public void _Entity_SwitchAnimationInUnknown(ushort iAnimation, IEntity xEntity)
        {
            if (xEntity == null)
                return;
            if (xEntity.enEntityType == IEntity.EntityType.Player)
            {
                PlayerEntity xPlayer = xEntity as PlayerEntity;
                // Players, enemies and NPCs restart the animation from its start even when it is
                // already playing.
                xPlayer.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xEntity.enEntityType == IEntity.EntityType.Enemy ||
                xEntity.enEntityType == IEntity.EntityType.NPC)
            {
                Enemy xEnemy = xEntity as Enemy;
                xEnemy.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xEntity.enEntityType == IEntity.EntityType.DynamicEnvironment)
            {
                DynamicEnvironment xDE = xEntity as DynamicEnvironment;
                // Dynamic environments and effects leave an animation that is already playing
                // untouched.
                xDE.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (xEntity.enEntityType == IEntity.EntityType.Effect)
            {
                IEffect xEffect = xEntity as IEffect;
                (xEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(iAnimation, 
                    Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
