// Stand-in for Unity.Networking.Transport: network endpoints (address + port) over System.Net.
using System;
using System.Net;
using System.Net.Sockets;

namespace Unity.Networking.Transport
{
    public enum NetworkFamily { Invalid = 0, Ipv4 = 2, Ipv6 = 23 }

    public unsafe partial struct NetworkEndpoint : IEquatable<NetworkEndpoint>
    {
        fixed byte m_Data[16];
        byte m_Length;
        byte[] m_Address
        {
            get { if (m_Length == 0) return null; var a = new byte[m_Length]; for (int i = 0; i < m_Length; i++) a[i] = m_Data[i]; return a; }
            set { m_Length = (byte)(value?.Length ?? 0); for (int i = 0; i < m_Length; i++) m_Data[i] = value[i]; }
        }
        public ushort Port { get; set; }
        public static NetworkEndpoint AnyIpv4 => FromIp(IPAddress.Any, 0);
        public NetworkEndpoint WithPort(ushort port) { var e = this; e.Port = port; return e; }
        public string Address => m_Length == 0 ? "invalid" : ToIPEndPoint().ToString();

        public static bool TryParse(string address, ushort port, out NetworkEndpoint endpoint, NetworkFamily family = NetworkFamily.Ipv4)
        {
            endpoint = default;
            if (!IPAddress.TryParse(address, out var ip)) return false;
            var want = family == NetworkFamily.Ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
            if (ip.AddressFamily != want) return false;
            endpoint = FromIp(ip, port);
            return true;
        }

        internal static NetworkEndpoint FromIp(IPAddress ip, ushort port) => new NetworkEndpoint { m_Address = ip.GetAddressBytes(), Port = port };
        internal static NetworkEndpoint FromIPEndPoint(EndPoint ep) => ep is IPEndPoint ip ? FromIp(ip.Address, (ushort)ip.Port) : default;
        internal IPEndPoint ToIPEndPoint() => new IPEndPoint(new IPAddress(m_Address), Port);

        public bool Equals(NetworkEndpoint other) => Port == other.Port && m_Length == other.m_Length && (m_Length == 0 || m_Address.AsSpan().SequenceEqual(other.m_Address));
        public override bool Equals(object obj) => obj is NetworkEndpoint e && Equals(e);
        public override int GetHashCode() => HashCode.Combine(Port, m_Length);
        public override string ToString() => Address;
    }
}
