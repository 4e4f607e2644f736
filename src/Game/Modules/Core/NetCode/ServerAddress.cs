/*
 * Parses user-typed server text into a host and a port, then resolves it to a Netcode transport
 * endpoint. TryParse only checks syntax and never touches the network. ResolveAsync uses that
 * result, asking DNS only when the host is not an IP literal.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Networking.Transport;

namespace Game.Modules.Core.NetCode
{
    public readonly struct ServerAddress
    {
        public string Host { get; }
        public ushort Port { get; }

        private ServerAddress(string host, ushort port)
        {
            Host = host;
            Port = port;
        }

        public static bool TryParse(string input, ushort defaultPort, out ServerAddress result)
        {
            result = default;
            // A default port of 0 could never become a valid result, so it fails at once, the same
            // as empty or blank input.
            if (defaultPort == 0 || string.IsNullOrWhiteSpace(input))
                return false;

            input = input.Trim();
            foreach (var c in input)
            {
                // Any inner whitespace or one of these five characters fails the whole input
                // instead of being cut off.
                if (char.IsWhiteSpace(c) || "/?#@\\".IndexOf(c) >= 0)
                    return false;
            }

            string hostName;
            string portText = null;
            // An unbracketed IP literal is taken whole, so "::1" parses as IPv6 with the default
            // port; a port after an IPv6 address needs brackets.
            if (input[0] != '[' && IPAddress.TryParse(input, out var address))
                hostName = address.ToString();
            else if (input[0] == '[')
            {
                var end = input.IndexOf(']');
                if (end < 0 || !IPAddress.TryParse(input.Substring(1, end - 1), out address) ||
                    address.AddressFamily != AddressFamily.InterNetworkV6)
                    return false;

                hostName = address.ToString();
                if (end + 1 < input.Length)
                {
                    // After the closing bracket only ":port" may follow, so "[::1]x" fails, and
                    // "[::1]:" gives empty port text that fails below.
                    if (input[end + 1] != ':')
                        return false;

                    portText = input.Substring(end + 2);
                }
            }
            else
            {
                var colon = input.IndexOf(':');
                hostName = colon < 0 ? input : input.Substring(0, colon);
                if (colon >= 0)
                    portText = input.Substring(colon + 1);

                // Splits at the first colon: "example:7979" gives host "example", while "a:b:c"
                // leaves port text "b:c", which fails to parse.
                if (hostName.Length == 0 || hostName.IndexOfAny(new[] { ':', '[', ']' }) >= 0)
                    return false;
            }

            var port = defaultPort;
            // NumberStyles.None allows digits only, so signs, spaces and values above 65535 fail;
            // port 0 is rejected as well.
            if (portText != null && (!ushort.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out port) || port == 0))
                return false;

            result = new ServerAddress(hostName, port);
            return true;
        }

        public async Task<NetworkEndpoint> ResolveAsync()
        {
            // An IP literal skips DNS; any other host is looked up, and a failed lookup reaches
            // the caller.
            var addresses = IPAddress.TryParse(Host, out var address) ? new[] { address } : await Dns.GetHostAddressesAsync(Host);

            // The outer loop runs IPv4 first, so a host with both kinds of address resolves to its
            // first usable IPv4 one.
            foreach (var family in new[] { AddressFamily.InterNetwork, AddressFamily.InterNetworkV6 })
            {
                foreach (var candidate in addresses)
                {
                    if (candidate.AddressFamily != family)
                        continue;

                    var networkFamily = family == AddressFamily.InterNetwork ? NetworkFamily.Ipv4 : NetworkFamily.Ipv6;
                    if (NetworkEndpoint.TryParse(candidate.ToString(), Port, out var endpoint, networkFamily))
                        return endpoint;
                }
            }

            throw new InvalidOperationException("No supported network endpoint was found.");
        }
    }
}
