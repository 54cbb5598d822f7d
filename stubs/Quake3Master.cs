using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Stand-in for a Quake 3 master server: on the given UDP port it answers each "getservers" packet
/// (four 0xFF bytes, then the text) with the ADDRESS:PORT list it was given, in the master's format:
/// four 0xFF bytes, "getserversResponse\", then each server's 4 address bytes, 2 port bytes high
/// byte first, and "\".
/// </summary>
static class Quake3Master
{
    public static void Serve(int port, string[] servers, int first)
    {
        var reply = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF };
        reply.AddRange(Encoding.ASCII.GetBytes("getserversResponse\\"));
        for (int i = first; i < servers.Length; i++)
        {
            int colon = servers[i].LastIndexOf(':');
            int serverPort = int.Parse(servers[i].Substring(colon + 1));
            reply.AddRange(IPAddress.Parse(servers[i].Substring(0, colon)).GetAddressBytes());
            reply.Add((byte)(serverPort >> 8));
            reply.Add((byte)serverPort);
            reply.Add((byte)'\\');
        }
        using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] packet = socket.Receive(ref from);
                if (packet.Length > 4 && packet[0] == 0xFF && packet[1] == 0xFF && packet[2] == 0xFF && packet[3] == 0xFF
                    && Encoding.ASCII.GetString(packet, 4, packet.Length - 4).StartsWith("getservers"))
                    socket.Send(reply.ToArray(), reply.Count, from);
            }
        }
    }
}
