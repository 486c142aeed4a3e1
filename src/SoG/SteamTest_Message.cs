/*
 * Subclasses BinaryReader and BinaryWriter over a MemoryStream for network messages. They add
 * Vector2 helpers in two encodings: two 32-bit floats, or two 16-bit integers after rounding.
 * InMessage copies a Lidgren incoming message into its own stream and records the sender
 * connection. OutMessage appends its written bytes to a Lidgren outgoing message.
 */
using System;
using System.IO;

using System.Windows.Forms;
using Steamworks;

namespace SoG
{
    public class InMessage : BinaryReader
    {
        public MemoryStream xMemoryStream;
        public long iConnectionIdentifier;
        public CSteamID SteamID;

        public Lidgren.Network.NetConnection xNetConnection;

        public InMessage(MemoryStream xStream)
            : base(xStream)
        {
            this.xMemoryStream = xStream;
        }

        public Microsoft.Xna.Framework.Vector2 ReadVector2()
        {
            return new Microsoft.Xna.Framework.Vector2(this.ReadSingle(), this.ReadSingle());
        }

        public Microsoft.Xna.Framework.Vector2 ReadCompressedVector2()
        {
            // Pairs with OutMessage.WriteCompressed: two Int16 values read X then Y, so only whole
            // units survive.
            return new Microsoft.Xna.Framework.Vector2(this.ReadInt16(), this.ReadInt16());
        }

        /// <summary>
        /// Resets the stream to position 0 and leaves it at the end, so reads after this call hit
        /// end of stream.
        /// </summary>
        public byte[] GetData()
        {
            byte[] ret = new byte[this.xMemoryStream.Length];
            this.xMemoryStream.Position = 0;
            this.xMemoryStream.Read(ret, 0, (int)this.xMemoryStream.Length);

            return ret;
        }

        public byte PeekByte()
        {
            // The position is restored after the read. At end of stream ReadByte throws and the
            // position is left unchanged.
            long ipos = this.xMemoryStream.Position;
            byte ret = this.ReadByte();
            this.xMemoryStream.Position = ipos;
            return ret;
        }

        public static InMessage ConvertFromLidgren(Lidgren.Network.NetIncomingMessage incoming, bool bSynchPosition = true)
        {
            byte[] iarr = incoming.Data;
            MemoryStream xMS = new MemoryStream();
            // Only the first LengthBytes bytes are copied, since the Data array can be longer than
            // the message.
            xMS.Write(iarr, 0, incoming.LengthBytes);
            xMS.Position = 0;
            InMessage ret = new InMessage(xMS);
            ret.iConnectionIdentifier = incoming.SenderConnection.RemoteUniqueIdentifier;
            ret.xNetConnection = incoming.SenderConnection;

            // this is important !!! can not be out of sync...
            if (bSynchPosition)
                xMS.Position = incoming.PositionInBytes;

            return ret;
        }

    }



    public class OutMessage : BinaryWriter
    {
        public MemoryStream xMemoryStream;

        public OutMessage(MemoryStream xStream)
            : base(xStream)
        {
            this.xMemoryStream = xStream;
        }

        public void Write(Microsoft.Xna.Framework.Vector2 v2)
        {
            
            Write(v2.X);
            Write(v2.Y);
        }

        public void WriteCompressed(Microsoft.Xna.Framework.Vector2 v2)
        {

            // Rounds to the nearest Int16, with halves going to the even value: (12.6, −3.5) is
            // sent as 13 and −4. The range is −32768 to 32767.
            Write((Int16) Math.Round(v2.X));
            Write((Int16)Math.Round(v2.Y));
        }

        public byte[] GetData()
        {
            byte[] ret = new byte[this.xMemoryStream.Length];
            this.xMemoryStream.Position = 0;
            this.xMemoryStream.Read(ret, 0, (int)this.xMemoryStream.Length);

            return ret;
        }

        /// <summary>
        /// GetBuffer returns the whole internal buffer, which can be longer than Length, so only
        /// the first Length bytes are sent.
        /// </summary>
        public void WriteIntoLidgren(Lidgren.Network.NetOutgoingMessage om)
        {
            byte[] ret = xMemoryStream.GetBuffer();
            om.Write(ret, 0, (int)xMemoryStream.Length);
        }

    }

}
