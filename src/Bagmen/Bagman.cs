/*
 * Base class for networked helper entities that are identified by byID and exchange small messages
 * between server and clients. SendNetworkInstruction writes an instruction ID and a list of floats
 * after a fixed header. On the server it sends one copy to each remote player. On a client it
 * sends a single message with no target player. CreateMessage and SendMessage split the other,
 * "advanced" format in two: the subclass writes its own payload after the header that
 * CreateMessage lays down. OnInstruction and OnAdvancedNetworkMessage are empty hooks that
 * subclasses override to handle incoming data.
 */
using Microsoft.Xna.Framework;

namespace Bagmen
{
    abstract public class Bagman : SoG.IEntity
    {
        /// <summary>
        /// Written as the byte right after the header in both message formats, so it ties an
        /// incoming message to this instance.
        /// </summary>
        public byte byID;



        public virtual void OnZoneOut() { }
        public virtual void OnAdd() { }

        /// <summary>
        /// Same as the three-argument overload with the cutscene prefix turned off.
        /// </summary>
        public void SendNetworkInstruction(byte byInstructionID, params float[] afParams)
        {
            SendNetworkInstruction(false, byInstructionID, afParams);
        }

        /// <summary>
        /// The message layout is an optional 253 byte, then 60, byID, the instruction ID, a
        /// parameter count byte and each float. If the role is neither Server nor Client, nothing
        /// is built or sent.
        /// </summary>
        public void SendNetworkInstruction(bool bThroughCutscene, byte byInstructionID, params float[] afParams)
        {
            SoG.Game1 game = SoG.Program.game;
            if (game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // A separate message is created for every player except the local one, because
                // each send goes to a single PlayerView.
                foreach (SoG.PlayerView xPlayerView in game.dixPlayers.Values)
                {
                    if (xPlayerView != game.xLocalPlayer)
                    {
                        SoG.OutMessage xOutMessage = game._Network_CreateMessage();
                        if (bThroughCutscene) xOutMessage.Write((byte)253); // in cutscene
                        xOutMessage.Write((byte)60);
                        xOutMessage.Write(byID);
                        xOutMessage.Write(byInstructionID);
                        // The count is cast to a byte, so it only equals afParams.Length for up to
                        // 255 parameters, while every float is still written.
                        xOutMessage.Write((byte)afParams.Length);
                        for (int i = 0; i < afParams.Length; i++)
                            xOutMessage.Write(afParams[i]); 
                        game._Network_SendMessage(xOutMessage, xPlayerView, 8, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            else if (game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SoG.OutMessage xOutMessage = game._Network_CreateMessage();
                if (bThroughCutscene) xOutMessage.Write((byte)253); // in cutscene
                xOutMessage.Write((byte)60);
                xOutMessage.Write(byID);
                xOutMessage.Write(byInstructionID);
                xOutMessage.Write((byte)afParams.Length);
                for (int i = 0; i < afParams.Length; i++)
                    xOutMessage.Write(afParams[i]); 
                game._Network_SendMessage(xOutMessage, 8, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Does nothing by default; EnemySpawner overrides it to switch spawning and passivity on
        /// instruction IDs 0 to 3.
        /// </summary>
        public virtual void OnInstruction(byte byInstructionID, params float[] afParams) { }

        //adv bagman -------

        public SoG.OutMessage CreateMessage(bool bThroughCutscenes = false)
        {
            // Stays null unless the role is Server or Client, so callers must check the result
            // before writing to it. Both branches write the same header, after which the caller
            // appends its payload and passes the message to SendMessage.
            SoG.OutMessage xOutMessage = null;
            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                xOutMessage = SoG.Program.game._Network_CreateMessage();
                if (bThroughCutscenes) xOutMessage.Write((byte)253); // in cutscene
                xOutMessage.Write((byte)86); //bagman
                xOutMessage.Write((byte)3); // adv bagman
                xOutMessage.Write(byID);
            }
            else if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                xOutMessage = SoG.Program.game._Network_CreateMessage();
                if (bThroughCutscenes) xOutMessage.Write((byte)253); // in cutscene
                xOutMessage.Write((byte)86); //bagman
                xOutMessage.Write((byte)3); // adv bagman
                xOutMessage.Write(byID);
            }
            return xOutMessage;
        }

        public void SendMessage(SoG.OutMessage om)
        {
            // Both roles make the same send call with no target player; in any other role the
            // message is dropped.
            SoG.Game1 game = SoG.Program.GetTheGame();
            if (game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                game._Network_SendMessage(om, 8, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            else if (game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                game._Network_SendMessage(om, 8, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Receives the advanced-format messages whose payload a subclass wrote after
        /// CreateMessage's header.
        /// </summary>
        public virtual void OnAdvancedNetworkMessage(SoG.InMessage msg) { }
    }
}
