// Stand-in for the Lidgren.Network library: message buffers and the enums the game uses, written from the game's calls (byte-aligned, no bit packing).
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    /// <summary>
    /// Lidgren also has Unknown, UnreliableSequenced and ReliableSequenced, and it numbers these
    /// values differently: Unreliable is 1 there but 0 here. So a delivery method cast to a byte
    /// does not match Lidgren's.
    /// </summary>
    public enum NetDeliveryMethod : byte
    {
        Unreliable,
        ReliableUnordered,
        ReliableOrdered,
    }

    /// <summary>
    /// Lidgren numbers these as bit flags and has more types, while here they run plainly from 0 to
    /// 7.
    /// </summary>
    public enum NetIncomingMessageType
    {
        StatusChanged,
        Data,
        DiscoveryRequest,
        DiscoveryResponse,
        VerboseDebugMessage,
        DebugMessage,
        WarningMessage,
        ErrorMessage,
    }

    /// <summary>
    /// Lidgren has more states, such as Disconnecting, so the byte each status is written as
    /// differs from Lidgren's, Disconnected included.
    /// </summary>
    public enum NetConnectionStatus : byte
    {
        None,
        InitiatedConnect,
        Connected,
        Disconnected,
    }

    /// <summary>A growable byte buffer written from the front and read from a position.</summary>
    public class NetBuffer
    {
        protected byte[] m_data;
        protected int m_lengthBytes;
        protected int m_readPosition;

        public byte[] Data { get { return m_data; } }
        public int LengthBytes { get { return m_lengthBytes; } }
        public int PositionInBytes { get { return m_readPosition; } }

        private void EnsureSpace(int iMore)
        {
            if (m_data == null)
                m_data = new byte[Math.Max(16, iMore)];
            else if (m_lengthBytes + iMore > m_data.Length)
                Array.Resize(ref m_data, Math.Max(m_data.Length * 2, m_lengthBytes + iMore));
        }

        public void Write(byte source)
        {
            EnsureSpace(1);
            m_data[m_lengthBytes++] = source;
        }

        /// <summary>Writes the bytes as they are, with no length before them; read back with ReadBytes(count).</summary>
        public void Write(byte[] source)
        {
            EnsureSpace(source.Length);
            Buffer.BlockCopy(source, 0, m_data, m_lengthBytes, source.Length);
            m_lengthBytes += source.Length;
        }

        /// <summary>Writes numberOfBytes bytes of source from offsetInBytes, with no length before them.</summary>
        public void Write(byte[] source, int offsetInBytes, int numberOfBytes)
        {
            EnsureSpace(numberOfBytes);
            Buffer.BlockCopy(source, offsetInBytes, m_data, m_lengthBytes, numberOfBytes);
            m_lengthBytes += numberOfBytes;
        }

        /// <summary>Writes the UTF-8 byte count (7 bits a byte) and then the bytes.</summary>
        public void Write(string source)
        {
            byte[] abyText = Encoding.UTF8.GetBytes(source ?? "");
            uint iCount = (uint)abyText.Length;
            while (iCount >= 0x80)
            {
                Write((byte)(iCount | 0x80));
                iCount >>= 7;
            }
            Write((byte)iCount);
            Write(abyText);
        }

        public byte ReadByte()
        {
            if (m_readPosition >= m_lengthBytes)
                throw new IndexOutOfRangeException("Reading past the end of the message");
            return m_data[m_readPosition++];
        }

        public byte[] ReadBytes(int numberOfBytes)
        {
            if (m_readPosition + numberOfBytes > m_lengthBytes)
                throw new IndexOutOfRangeException("Reading past the end of the message");
            byte[] ret = new byte[numberOfBytes];
            Buffer.BlockCopy(m_data, m_readPosition, ret, 0, numberOfBytes);
            m_readPosition += numberOfBytes;
            return ret;
        }

        public string ReadString()
        {
            int iCount = 0;
            int iShift = 0;
            byte by;
            do
            {
                by = ReadByte();
                iCount |= (by & 0x7F) << iShift;
                iShift += 7;
            } while ((by & 0x80) != 0);
            return Encoding.UTF8.GetString(ReadBytes(iCount));
        }
    }

    public class NetOutgoingMessage : NetBuffer
    {
        internal NetOutgoingMessage()
        {
        }
    }

    public class NetIncomingMessage : NetBuffer
    {
        public NetIncomingMessageType MessageType { get; private set; }
        public NetConnection SenderConnection { get; private set; }
        public IPEndPoint SenderEndPoint { get; private set; }

        internal NetIncomingMessage(NetIncomingMessageType enType, byte[] abyData, NetConnection xConnection, IPEndPoint xEndPoint)
        {
            MessageType = enType;
            m_data = abyData;
            m_lengthBytes = abyData.Length;
            SenderConnection = xConnection;
            SenderEndPoint = xEndPoint;
        }
    }
}
