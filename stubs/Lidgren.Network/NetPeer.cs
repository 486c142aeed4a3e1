// Stand-in for the Lidgren.Network library: peers, connections and timing over real UDP, with acks and resends so reliable messages are neither lost nor reordered.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lidgren.Network
{
    public static class NetTime
    {
        private static readonly Stopwatch s_xWatch = Stopwatch.StartNew();

        /// <summary>Seconds since the program started.</summary>
        public static double Now { get { return s_xWatch.Elapsed.TotalSeconds; } }
    }

    public static class NetUtility
    {
        public static string ToHexString(long data)
        {
            return data.ToString("X16");
        }
    }

    public class NetPeerConfiguration
    {
        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
        }

        private readonly HashSet<NetIncomingMessageType> m_hsEnabled = new HashSet<NetIncomingMessageType>
        {
            NetIncomingMessageType.StatusChanged, NetIncomingMessageType.Data, NetIncomingMessageType.DebugMessage,
            NetIncomingMessageType.WarningMessage, NetIncomingMessageType.ErrorMessage,
        };

        public string AppIdentifier { get; private set; }
        public int Port { get; set; }
        /// <summary>Seconds without hearing from the remote side before a connection is dropped.</summary>
        public float ConnectionTimeout { get; set; } = 25f;

        /// <summary>Discovery requests and responses are only delivered once enabled here.</summary>
        public void EnableMessageType(NetIncomingMessageType type)
        {
            m_hsEnabled.Add(type);
        }

        internal bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            return m_hsEnabled.Contains(type);
        }
        /// <summary>Seconds added to every packet sent.</summary>
        public float SimulatedMinimumLatency { get; set; }
        /// <summary>Up to this many seconds more, at random, on every packet sent.</summary>
        public float SimulatedRandomLatency { get; set; }
        /// <summary>Chance 0..1 that a packet sent is dropped.</summary>
        public float SimulatedLoss { get; set; }
        /// <summary>Chance 0..1 that a packet sent goes out twice.</summary>
        public float SimulatedDuplicatesChance { get; set; }
    }

    internal enum PacketType : byte
    {
        Connect,
        ConnectResponse,
        Data,
        Ack,
        Disconnect,
        DiscoveryRequest,
        DiscoveryResponse,
        Ping,
        Pong,
    }

    /// <summary>One UDP socket, with a thread that receives and one that resends, pings and times out.</summary>
    public class NetPeer
    {
        internal const int MaxPayload = 60000;
        internal readonly object m_xLock = new object();
        internal readonly Dictionary<IPEndPoint, NetConnection> m_dixConnections = new Dictionary<IPEndPoint, NetConnection>();
        private readonly ConcurrentQueue<NetIncomingMessage> m_xIncoming = new ConcurrentQueue<NetIncomingMessage>();
        private readonly List<KeyValuePair<double, KeyValuePair<byte[], IPEndPoint>>> m_lxDelayed = new List<KeyValuePair<double, KeyValuePair<byte[], IPEndPoint>>>();
        private readonly Random m_xRandom = new Random();
        private Socket m_xSocket;
        private volatile bool m_bRunning;

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
            byte[] abyID = new byte[8];
            m_xRandom.NextBytes(abyID);
            UniqueIdentifier = BitConverter.ToInt64(abyID, 0);
        }

        public NetPeerConfiguration Configuration { get; private set; }
        public long UniqueIdentifier { get; private set; }

        public void Start()
        {
            m_xSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_xSocket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
            m_bRunning = true;
            new Thread(ReceiveLoop) { IsBackground = true, Name = "NetPeer receive" }.Start();
            new Thread(HeartbeatLoop) { IsBackground = true, Name = "NetPeer heartbeat" }.Start();
        }

        /// <summary>Disconnects every connection with the given reason and closes the socket.</summary>
        public void Shutdown(string bye)
        {
            lock (m_xLock)
            {
                foreach (NetConnection xConnection in m_dixConnections.Values.ToList())
                    xConnection.Close(bye, true);
                m_bRunning = false;
                if (m_xSocket != null)
                    m_xSocket.Close();
            }
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        /// <summary>The next received message or status change, or null when there is none.</summary>
        public NetIncomingMessage ReadMessage()
        {
            NetIncomingMessage ret;
            return m_xIncoming.TryDequeue(out ret) ? ret : null;
        }

        /// <summary>
        /// This returns nothing, where Lidgren returns a NetSendResult, and a message sent to a
        /// disconnected connection is dropped without notice.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel = 0)
        {
            recipient.Send(msg, method, sequenceChannel);
        }

        public NetConnection Connect(string host, int port)
        {
            IPAddress xAddress;
            try
            {
                xAddress = Resolve(host);
            }
            catch (SocketException)
            {
                // A name that resolves to nothing is a host that never answers: the handshake times out.
                xAddress = IPAddress.None;
            }
            IPEndPoint xEndPoint = new IPEndPoint(xAddress, port);
            lock (m_xLock)
            {
                NetConnection xConnection = new NetConnection(this, xEndPoint, NetConnectionStatus.InitiatedConnect);
                m_dixConnections[xEndPoint] = xConnection;
                xConnection.SendConnect();
                return xConnection;
            }
        }

        public void DiscoverKnownPeer(string host, int port)
        {
            lock (m_xLock)
                SendRaw(new byte[] { (byte)PacketType.DiscoveryRequest }, new IPEndPoint(Resolve(host), port), false);
        }

        private static IPAddress Resolve(string host)
        {
            IPAddress xAddress;
            if (IPAddress.TryParse(host, out xAddress))
                return xAddress;
            return Dns.GetHostAddresses(host).First(x => x.AddressFamily == AddressFamily.InterNetwork);
        }

        internal void Enqueue(NetIncomingMessageType enType, byte[] abyData, NetConnection xConnection, IPEndPoint xEndPoint)
        {
            if (Configuration.IsMessageTypeEnabled(enType))
                m_xIncoming.Enqueue(new NetIncomingMessage(enType, abyData, xConnection, xEndPoint));
        }

        /// <summary>Sends one datagram; unless bDirect, the configured simulated loss, duplicates and latency apply.</summary>
        internal void SendRaw(byte[] abyPacket, IPEndPoint xTo, bool bDirect)
        {
            NetPeerConfiguration c = Configuration;
            if (!bDirect && (c.SimulatedLoss > 0 || c.SimulatedDuplicatesChance > 0 || c.SimulatedMinimumLatency > 0 || c.SimulatedRandomLatency > 0))
            {
                if (m_xRandom.NextDouble() < c.SimulatedLoss)
                    return;
                int iCopies = m_xRandom.NextDouble() < c.SimulatedDuplicatesChance ? 2 : 1;
                for (int i = 0; i < iCopies; i++)
                {
                    double fDelay = Math.Max(0, c.SimulatedMinimumLatency + m_xRandom.NextDouble() * c.SimulatedRandomLatency);
                    m_lxDelayed.Add(new KeyValuePair<double, KeyValuePair<byte[], IPEndPoint>>(NetTime.Now + fDelay, new KeyValuePair<byte[], IPEndPoint>(abyPacket, xTo)));
                }
                return;
            }
            try
            {
                m_xSocket.SendTo(abyPacket, xTo);
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void ReceiveLoop()
        {
            byte[] abyBuffer = new byte[65536];
            while (m_bRunning)
            {
                EndPoint xFrom = new IPEndPoint(IPAddress.Any, 0);
                int iLength;
                try
                {
                    iLength = m_xSocket.ReceiveFrom(abyBuffer, ref xFrom);
                }
                catch (SocketException) { continue; }
                catch (ObjectDisposedException) { return; }
                if (iLength < 1)
                    continue;
                lock (m_xLock)
                    OnPacket(abyBuffer, iLength, (IPEndPoint)xFrom);
            }
        }

        private void HeartbeatLoop()
        {
            while (m_bRunning)
            {
                lock (m_xLock)
                {
                    double fNow = NetTime.Now;
                    for (int i = 0; i < m_lxDelayed.Count; i++)
                    {
                        if (m_lxDelayed[i].Key <= fNow)
                        {
                            SendRaw(m_lxDelayed[i].Value.Key, m_lxDelayed[i].Value.Value, true);
                            m_lxDelayed.RemoveAt(i--);
                        }
                    }
                    foreach (NetConnection xConnection in m_dixConnections.Values.ToList())
                        xConnection.Heartbeat(fNow);
                }
                Thread.Sleep(5);
            }
        }

        private void OnPacket(byte[] abyBuffer, int iLength, IPEndPoint xFrom)
        {
            NetConnection xConnection;
            m_dixConnections.TryGetValue(xFrom, out xConnection);
            if (xConnection != null)
                xConnection.m_fLastHeard = NetTime.Now;
            BinaryReader xReader = new BinaryReader(new MemoryStream(abyBuffer, 1, iLength - 1));
            switch ((PacketType)abyBuffer[0])
            {
                case PacketType.Connect:
                    {
                        long iRemoteID = xReader.ReadInt64();
                        // A NetServer accepts every connect that carries the right app identifier
                        // at once, with no approval step or MaximumConnections limit, and a plain
                        // NetPeer refuses all of them. Lidgren decides by the
                        // AcceptIncomingConnections setting, which NetServer turns on.
                        if (xReader.ReadString() != Configuration.AppIdentifier || !(this is NetServer))
                            return;
                        if (xConnection == null)
                        {
                            xConnection = new NetConnection(this, xFrom, NetConnectionStatus.None);
                            xConnection.RemoteUniqueIdentifier = iRemoteID;
                            m_dixConnections[xFrom] = xConnection;
                            xConnection.SetStatus(NetConnectionStatus.Connected, "");
                        }
                        MemoryStream xResponse = new MemoryStream();
                        BinaryWriter xWriter = new BinaryWriter(xResponse);
                        xWriter.Write((byte)PacketType.ConnectResponse);
                        xWriter.Write(UniqueIdentifier);
                        SendRaw(xResponse.ToArray(), xFrom, false);
                        break;
                    }
                case PacketType.ConnectResponse:
                    if (xConnection != null && xConnection.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        xConnection.RemoteUniqueIdentifier = xReader.ReadInt64();
                        xConnection.SetStatus(NetConnectionStatus.Connected, "");
                    }
                    break;
                case PacketType.Data:
                    if (xConnection != null && xConnection.Status == NetConnectionStatus.Connected)
                    {
                        NetDeliveryMethod enMethod = (NetDeliveryMethod)xReader.ReadByte();
                        byte byChannel = xReader.ReadByte();
                        int iSeq = xReader.ReadInt32();
                        bool bMore = xReader.ReadBoolean();
                        xConnection.ReceiveData(enMethod, byChannel, iSeq, bMore, xReader.ReadBytes(iLength - 8));
                    }
                    break;
                case PacketType.Ack:
                    if (xConnection != null)
                        xConnection.ReceiveAck(xReader.ReadByte(), xReader.ReadByte(), xReader.ReadInt32());
                    break;
                case PacketType.Disconnect:
                    if (xConnection != null)
                        xConnection.Close(Encoding.UTF8.GetString(abyBuffer, 1, iLength - 1), false);
                    break;
                case PacketType.DiscoveryRequest:
                case PacketType.DiscoveryResponse:
                    Enqueue(abyBuffer[0] == (byte)PacketType.DiscoveryRequest ? NetIncomingMessageType.DiscoveryRequest : NetIncomingMessageType.DiscoveryResponse,
                        xReader.ReadBytes(iLength - 1), xConnection, xFrom);
                    break;
                case PacketType.Ping:
                    if (xConnection != null)
                    {
                        abyBuffer[0] = (byte)PacketType.Pong;
                        SendRaw(abyBuffer.Take(iLength).ToArray(), xFrom, false);
                    }
                    break;
                case PacketType.Pong:
                    if (xConnection != null)
                        xConnection.UpdateRoundtrip(NetTime.Now - xReader.ReadDouble());
                    break;
            }
        }
    }

    public class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config)
        {
        }

        public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient)
        {
            byte[] abyPacket = new byte[1 + msg.LengthBytes];
            abyPacket[0] = (byte)PacketType.DiscoveryResponse;
            Buffer.BlockCopy(msg.Data ?? new byte[0], 0, abyPacket, 1, msg.LengthBytes);
            lock (m_xLock)
                SendRaw(abyPacket, recipient, false);
        }
    }

    public class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config)
        {
        }

        /// <summary>The connection to the server, or null when there is none.</summary>
        public NetConnection ServerConnection
        {
            get { lock (m_xLock) return m_dixConnections.Values.FirstOrDefault(); }
        }

        /// <summary>
        /// With no server connection the message is dropped silently and nothing is returned,
        /// whereas Lidgren's version returns a NetSendResult that reports the failure.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel = 0)
        {
            NetConnection xConnection = ServerConnection;
            if (xConnection != null)
                xConnection.Send(msg, method, sequenceChannel);
        }

        public void Disconnect(string byeMessage)
        {
            NetConnection xConnection = ServerConnection;
            if (xConnection != null)
                xConnection.Disconnect(byeMessage);
        }
    }
}
