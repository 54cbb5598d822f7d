/*
 * Asks a game master server for its list of servers and returns each one as a Quake3Details
 * address and port. The query goes out through a Quake3Client built for the master's first
 * resolved address, and the single reply is parsed in place. A timed-out wait returns whatever
 * list was built, normally empty.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;

namespace Veltenex.Net.Client
{
    public static class Quake3
    {
        public static List<Quake3Details> GetMasterList()
        {
            return GetMasterList("monster.idsoftware.com", 27950);
        }
        public static List<Quake3Details> GetMasterList(string HostName, int Port)
        {
            List<Quake3Details> Ret = new List<Quake3Details>();
            // Only the first resolved address is used; a failed lookup throws from
            // GetHostAddresses, outside the try below.
            IPAddress[] Hosts = Dns.GetHostAddresses(HostName);
            if (Hosts.Length == 0)
                throw new Exception(string.Format("Cannot find host '{0}'", HostName));
            Quake3Details Dtls = new Quake3Details(Hosts[0], Port);
            Quake3Client Cli = new Quake3Client(Dtls);
            Cli.SendCommand("getservers 68 'empty'");
            try
            {
                byte[] response = Cli.WaitResponse(5000);
                string responsestr = Encoding.ASCII.GetString(response);
                // The reply must start with the 19-character header getserversResponse plus a
                // backslash; anything else throws an exception that is not a SocketException, so
                // it leaves the method.
                if (responsestr.StartsWith("getserversResponse\\"))
                {
                    // Entries are 7 bytes each: four address bytes, a two-byte port and a
                    // backslash separator; the loop runs only while all six data bytes of an entry
                    // exist.
                    for (int i = 19; i < response.Length - 5; i += 7)
                    {
                        // The first wire byte goes into the lowest bits, which IPAddress(long)
                        // treats as the first octet, so bytes 10,0,0,1 give 10.0.0.1.
                        Int64 ip = (((Int64)response[i + 3]) << 24) | (((Int64)response[i + 2]) << 16) | (((Int64)response[i + 1]) << 8) | response[i];
                        IPAddress Host = new IPAddress(ip);
                        // The port is big-endian: bytes 0x6D,0x38 give 0x6D38 = 27960.
                        int Prt = response[i + 4] << 8 | response[i + 5];
                        Ret.Add(new Quake3Details(Host, Prt));
                    }
                }
                else
                {
                    throw new Exception("Error Communicating with master server");
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {

                // Only a timeout is absorbed, returning the list built so far; other socket errors
                // are rethrown.
                switch (e.ErrorCode)
                {
                    case (int)SocketError.TimedOut: // let it go
                        break;
                    default:
                        throw e;
                }
            }
            return Ret;
        }
        public static void GetServerInfo()
        {
        }
        public static void GetServerStatus()
        {
        }
    }
}
