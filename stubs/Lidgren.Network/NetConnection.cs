// Stand-in for the Lidgren.Network library: one connection to a remote peer, numbering reliable messages per channel, resending them until acked and delivering them once and in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    public class NetConnection
    {
        /// <summary>
        /// These values are fixed here, while Lidgren reads the ping interval, the handshake resend
        /// interval and the number of handshake attempts from NetPeerConfiguration.
        /// </summary>
        private const double HandshakeResendInterval = 0.5;
        private const double HandshakeTimeout = 10.0;
        private const double PingInterval = 1.0;
        private const double ResendInterval = 0.2;

        private class Pending
        {
            public byte[] abyPacket;
            public double fLastSent = -1;
        }

        private readonly NetPeer m_xPeer;
        private readonly double m_fCreatedAt = NetTime.Now;
        private double m_fLastConnectSent;
        private double m_fLastPing;
        internal double m_fLastHeard = NetTime.Now;
        private int m_iRoundtripSamples;
        private readonly Dictionary<int, int> m_diiNextSendSeq = new Dictionary<int, int>();
        private readonly Dictionary<long, Pending> m_dixUnacked = new Dictionary<long, Pending>();
        private readonly Dictionary<int, int> m_diiExpectedSeq = new Dictionary<int, int>();
        private readonly Dictionary<int, Dictionary<int, byte[]>> m_dixEarly = new Dictionary<int, Dictionary<int, byte[]>>();
        private readonly Dictionary<int, MemoryStream> m_dixPartial = new Dictionary<int, MemoryStream>();

        internal NetConnection(NetPeer xPeer, IPEndPoint xRemote, NetConnectionStatus enStatus)
        {
            m_xPeer = xPeer;
            RemoteEndPoint = xRemote;
            Status = enStatus;
        }

        public IPEndPoint RemoteEndPoint { get; private set; }
        public long RemoteUniqueIdentifier { get; internal set; }
        public NetConnectionStatus Status { get; private set; }
        /// <summary>Smoothed round trip in seconds, measured by pings once a second.</summary>
        public float AverageRoundtripTime { get; private set; }

        /// <summary>
        /// The status goes straight to Disconnected, with no Disconnecting status first as in
        /// Lidgren.
        /// </summary>
        public void Disconnect(string byeMessage)
        {
            lock (m_xPeer.m_xLock)
                Close(byeMessage, true);
        }

        internal void SetStatus(NetConnectionStatus enStatus, string sReason)
        {
            Status = enStatus;
            NetBuffer xBody = new NetOutgoingMessage();
            xBody.Write((byte)enStatus);
            xBody.Write(sReason);
            byte[] abyBody = new byte[xBody.LengthBytes];
            Buffer.BlockCopy(xBody.Data, 0, abyBody, 0, abyBody.Length);
            m_xPeer.Enqueue(NetIncomingMessageType.StatusChanged, abyBody, this, RemoteEndPoint);
        }

        internal void Close(string sReason, bool bTellRemote)
        {
            if (Status == NetConnectionStatus.Disconnected)
                return;
            if (bTellRemote)
                m_xPeer.SendRaw(Concat(new byte[] { (byte)PacketType.Disconnect }, Encoding.UTF8.GetBytes(sReason ?? "")), RemoteEndPoint, true);
            m_dixUnacked.Clear();
            m_xPeer.m_dixConnections.Remove(RemoteEndPoint);
            SetStatus(NetConnectionStatus.Disconnected, sReason ?? "");
        }

        internal void SendConnect()
        {
            m_fLastConnectSent = NetTime.Now;
            MemoryStream xStream = new MemoryStream();
            BinaryWriter xWriter = new BinaryWriter(xStream);
            xWriter.Write((byte)PacketType.Connect);
            xWriter.Write(m_xPeer.UniqueIdentifier);
            xWriter.Write(m_xPeer.Configuration.AppIdentifier ?? "");
            m_xPeer.SendRaw(xStream.ToArray(), RemoteEndPoint, false);
        }

        /// <summary>
        /// Messages too big for one datagram go in pieces on the ordered path of their channel,
        /// which also keeps them whole.
        /// </summary>
        internal void Send(NetOutgoingMessage msg, NetDeliveryMethod enMethod, int iChannel)
        {
            lock (m_xPeer.m_xLock)
            {
                if (Status == NetConnectionStatus.Disconnected)
                    return;
                int iLength = msg.LengthBytes;
                if (iLength > NetPeer.MaxPayload)
                    enMethod = NetDeliveryMethod.ReliableOrdered;
                int iOffset = 0;
                do
                {
                    int iPiece = Math.Min(iLength - iOffset, NetPeer.MaxPayload);
                    bool bMore = iOffset + iPiece < iLength;
                    byte[] abyPacket = new byte[8 + iPiece];
                    abyPacket[0] = (byte)PacketType.Data;
                    abyPacket[1] = (byte)enMethod;
                    abyPacket[2] = (byte)iChannel;
                    abyPacket[7] = (byte)(bMore ? 1 : 0);
                    if (iPiece > 0)
                        Buffer.BlockCopy(msg.Data, iOffset, abyPacket, 8, iPiece);
                    iOffset += iPiece;
                    if (enMethod == NetDeliveryMethod.Unreliable)
                    {
                        if (Status == NetConnectionStatus.Connected)
                            m_xPeer.SendRaw(abyPacket, RemoteEndPoint, false);
                        continue;
                    }
                    int iKey = Key(enMethod, iChannel);
                    int iSeq;
                    m_diiNextSendSeq.TryGetValue(iKey, out iSeq);
                    m_diiNextSendSeq[iKey] = iSeq + 1;
                    BitConverter.GetBytes(iSeq).CopyTo(abyPacket, 3);
                    Pending xPending = new Pending { abyPacket = abyPacket };
                    m_dixUnacked[((long)iKey << 32) | (uint)iSeq] = xPending;
                    if (Status == NetConnectionStatus.Connected)
                    {
                        xPending.fLastSent = NetTime.Now;
                        m_xPeer.SendRaw(abyPacket, RemoteEndPoint, false);
                    }
                } while (iOffset < iLength);
            }
        }

        private static int Key(NetDeliveryMethod enMethod, int iChannel)
        {
            return ((int)enMethod << 8) | (iChannel & 0xFF);
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] ret = new byte[a.Length + b.Length];
            a.CopyTo(ret, 0);
            b.CopyTo(ret, a.Length);
            return ret;
        }

        internal void Heartbeat(double fNow)
        {
            if (Status == NetConnectionStatus.InitiatedConnect)
            {
                if (fNow - m_fCreatedAt > HandshakeTimeout)
                    Close("Failed to establish connection - no response from remote host", false);
                else if (fNow - m_fLastConnectSent > HandshakeResendInterval)
                    SendConnect();
                return;
            }
            if (Status != NetConnectionStatus.Connected)
                return;
            if (fNow - m_fLastHeard > m_xPeer.Configuration.ConnectionTimeout)
            {
                Close("Connection timed out", false);
                return;
            }
            double fResend = Math.Max(ResendInterval, AverageRoundtripTime * 2.5);
            foreach (Pending xPending in m_dixUnacked.Values)
            {
                if (fNow - xPending.fLastSent > fResend)
                {
                    xPending.fLastSent = fNow;
                    m_xPeer.SendRaw(xPending.abyPacket, RemoteEndPoint, false);
                }
            }
            if (fNow - m_fLastPing > PingInterval)
            {
                m_fLastPing = fNow;
                m_xPeer.SendRaw(Concat(new byte[] { (byte)PacketType.Ping }, BitConverter.GetBytes(fNow)), RemoteEndPoint, false);
            }
        }

        internal void UpdateRoundtrip(double fRoundtrip)
        {
            AverageRoundtripTime = m_iRoundtripSamples++ == 0 ? (float)fRoundtrip : AverageRoundtripTime * 0.7f + (float)fRoundtrip * 0.3f;
        }

        internal void ReceiveAck(byte byMethod, byte byChannel, int iSeq)
        {
            m_dixUnacked.Remove(((long)Key((NetDeliveryMethod)byMethod, byChannel) << 32) | (uint)iSeq);
        }

        /// <summary>
        /// Reliable messages are acked every time they arrive, so a lost ack only costs a resend;
        /// one seen before is dropped. Ordered ones wait until all before them have come.
        /// </summary>
        internal void ReceiveData(NetDeliveryMethod enMethod, byte byChannel, int iSeq, bool bMore, byte[] abyPayload)
        {
            if (enMethod == NetDeliveryMethod.Unreliable)
            {
                m_xPeer.Enqueue(NetIncomingMessageType.Data, abyPayload, this, RemoteEndPoint);
                return;
            }
            byte[] abyAck = new byte[7];
            abyAck[0] = (byte)PacketType.Ack;
            abyAck[1] = (byte)enMethod;
            abyAck[2] = byChannel;
            BitConverter.GetBytes(iSeq).CopyTo(abyAck, 3);
            m_xPeer.SendRaw(abyAck, RemoteEndPoint, false);

            int iKey = Key(enMethod, byChannel);
            int iExpected;
            m_diiExpectedSeq.TryGetValue(iKey, out iExpected);
            if (iSeq < iExpected)
                return;
            Dictionary<int, byte[]> dixEarly;
            if (!m_dixEarly.TryGetValue(iKey, out dixEarly))
                m_dixEarly[iKey] = dixEarly = new Dictionary<int, byte[]>();
            if (iSeq > iExpected)
            {
                if (dixEarly.ContainsKey(iSeq))
                    return;
                if (enMethod == NetDeliveryMethod.ReliableOrdered)
                {
                    dixEarly[iSeq] = Concat(new byte[] { (byte)(bMore ? 1 : 0) }, abyPayload);
                    return;
                }
                dixEarly[iSeq] = null;
                Deliver(iKey, false, abyPayload);
                return;
            }
            Deliver(iKey, bMore, abyPayload);
            iExpected++;
            byte[] abyNext;
            while (dixEarly.TryGetValue(iExpected, out abyNext))
            {
                dixEarly.Remove(iExpected);
                if (abyNext != null)
                    Deliver(iKey, abyNext[0] == 1, abyNext.AsSpan(1).ToArray());
                iExpected++;
            }
            m_diiExpectedSeq[iKey] = iExpected;
        }

        private void Deliver(int iKey, bool bMore, byte[] abyPayload)
        {
            MemoryStream xPartial;
            if (bMore || m_dixPartial.TryGetValue(iKey, out xPartial))
            {
                if (!m_dixPartial.TryGetValue(iKey, out xPartial))
                    m_dixPartial[iKey] = xPartial = new MemoryStream();
                xPartial.Write(abyPayload, 0, abyPayload.Length);
                if (bMore)
                    return;
                m_dixPartial.Remove(iKey);
                abyPayload = xPartial.ToArray();
            }
            m_xPeer.Enqueue(NetIncomingMessageType.Data, abyPayload, this, RemoteEndPoint);
        }
    }
}
