// Stand-in for Unity.Networking.Transport's driver: length-prefixed messages over loopback TCP sockets.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Entities;
using Unity.Networking.Transport;

namespace Unity.NetCode
{
    internal enum MsgType : byte { Handshake = 1, HandshakeAck = 2, Approved = 3, Disconnect = 4, Rpc = 5, Command = 6, Snapshot = 7 }

    /// <summary>
    /// Messages travel over TCP streams, each framed by a 4-byte little-endian length, while Unity
    /// Transport's default driver sends UDP datagrams.
    /// </summary>
    internal sealed class NetDriver
    {
        static readonly Dictionary<int, NetDriver> s_Drivers = new Dictionary<int, NetDriver>();
        static int s_NextId;
        internal static NetDriver Get(int id) { lock (s_Drivers) return s_Drivers.TryGetValue(id, out var d) ? d : null; }

        internal sealed class Conn
        {
            internal int Id;
            internal Socket Socket;
            internal Task ConnectTask;
            internal NetworkEndpoint Remote;
            internal Entity Entity;
            internal ConnectionState.State State;
            internal int NetworkId;
            internal bool Closed;
            internal readonly List<byte> Pending = new List<byte>();
            internal readonly Queue<byte[]> Incoming = new Queue<byte[]>();
        }

        internal readonly int Id;
        internal readonly bool IsServer;
        internal Socket Listener;
        internal readonly List<Conn> Connections = new List<Conn>();
        internal List<NetCodeConnectionEvent> EventsForTick = new List<NetCodeConnectionEvent>();
        internal List<NetCodeConnectionEvent> PendingEvents = new List<NetCodeConnectionEvent>();
        int m_NextConnId;
        readonly byte[] m_Buffer = new byte[65536];

        internal NetDriver(bool isServer)
        {
            IsServer = isServer;
            lock (s_Drivers) { Id = ++s_NextId; s_Drivers[Id] = this; }
        }

        internal NetworkEndpoint RemoteEndPoint(int connId)
        {
            foreach (var c in Connections) if (c.Id == connId) return c.Remote;
            return default;
        }

        internal Conn Find(int connId)
        {
            foreach (var c in Connections) if (c.Id == connId) return c;
            return null;
        }

        internal string Listen(NetworkEndpoint endpoint)
        {
            try
            {
                var ep = endpoint.ToIPEndPoint();
                var s = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                s.Bind(ep);
                s.Listen(16);
                s.Blocking = false;
                Listener?.Dispose();
                Listener = s;
                return null;
            }
            catch (Exception e) { return e.Message; }
        }

        internal Conn Connect(NetworkEndpoint endpoint, Entity entity)
        {
            var ep = endpoint.ToIPEndPoint();
            var c = new Conn { Id = ++m_NextConnId, Remote = endpoint, Entity = entity, State = ConnectionState.State.Connecting };
            c.Socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            c.ConnectTask = c.Socket.ConnectAsync(ep);
            Connections.Add(c);
            return c;
        }

        internal List<Conn> Accept()
        {
            var result = new List<Conn>();
            if (Listener == null) return result;
            while (true)
            {
                Socket s;
                try { if (!Listener.Poll(0, SelectMode.SelectRead)) break; s = Listener.Accept(); }
                catch (SocketException) { break; }
                s.Blocking = true;
                s.NoDelay = true;
                var c = new Conn { Id = ++m_NextConnId, Socket = s, Remote = NetworkEndpoint.FromIPEndPoint(s.RemoteEndPoint), State = ConnectionState.State.Handshake };
                Connections.Add(c);
                result.Add(c);
            }
            return result;
        }

        // Reads whatever arrived; returns false once the peer has closed the socket.
        internal bool Poll(Conn c)
        {
            if (c.Closed) return false;
            try
            {
                while (c.Socket.Available > 0)
                {
                    int n = c.Socket.Receive(m_Buffer, 0, Math.Min(m_Buffer.Length, c.Socket.Available), SocketFlags.None);
                    if (n <= 0) return false;
                    for (int i = 0; i < n; i++) c.Pending.Add(m_Buffer[i]);
                }
                while (c.Pending.Count >= 4)
                {
                    int len = c.Pending[0] | c.Pending[1] << 8 | c.Pending[2] << 16 | c.Pending[3] << 24;
                    if (c.Pending.Count < 4 + len) break;
                    var msg = c.Pending.GetRange(4, len).ToArray();
                    c.Pending.RemoveRange(0, 4 + len);
                    c.Incoming.Enqueue(msg);
                }
                if (c.Socket.Poll(0, SelectMode.SelectRead) && c.Socket.Available == 0) return false;
                return true;
            }
            catch (Exception) { return false; }
        }

        internal bool Send(Conn c, byte[] payload, int length)
        {
            if (c.Closed || c.Socket == null || !c.Socket.Connected) return false;
            var frame = new byte[length + 4];
            frame[0] = (byte)length; frame[1] = (byte)(length >> 8); frame[2] = (byte)(length >> 16); frame[3] = (byte)(length >> 24);
            Buffer.BlockCopy(payload, 0, frame, 4, length);
            try { c.Socket.Send(frame); return true; }
            catch (Exception) { return false; }
        }

        internal bool Send(Conn c, byte[] payload) => Send(c, payload, payload.Length);

        internal void Close(Conn c)
        {
            if (c.Closed) return;
            c.Closed = true;
            try { if (c.Socket.Connected) c.Socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            try { c.Socket.Close(); } catch (Exception) { }
        }

        internal void Dispose()
        {
            foreach (var c in Connections) Close(c);
            Connections.Clear();
            try { Listener?.Close(); } catch (Exception) { }
            Listener = null;
            lock (s_Drivers) s_Drivers.Remove(Id);
        }
    }
}
