/*
 * Exercises the network classes against peers that the tests run themselves on loopback: a TCP
 * whois responder, a listener that trades one line each way with either line client, a UDP master
 * for the Quake 3 list, and UDP senders for syslog and NetFlow v5. Events go into blocking
 * collections, and Take waits for them with a timeout, so a missing event fails the test instead
 * of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltenex.Net;
using Veltenex.Net.Client;
using Veltenex.Net.Server;
using Xunit;

public class NetTests
{
    static int FreeUdpPort()
    {
        // Port 0 lets the system pick a free port; the socket is closed on return so the class
        // under test can bind it.
        using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
    }

    static T Take<T>(BlockingCollection<T> events)
    {
        T item;
        Assert.True(events.TryTake(out item, 5000), "nothing arrived");
        return item;
    }

    [Fact]
    public void WhoisAsksTheServerOnPort43()
    {
        // The query is expected on port 43 of the named server, so the responder binds that fixed
        // port.
        var listener = new TcpListener(IPAddress.Loopback, TCPPorts.Whois);
        listener.Start();
        Task.Run(() =>
        {
            using (TcpClient c = listener.AcceptTcpClient())
            {
                var rd = new StreamReader(c.GetStream());
                var wr = new StreamWriter(c.GetStream());
                // Echoing the query line back lets the assert check both what was sent and that
                // the whole reply comes back with its CRLFs.
                wr.Write("Domain: " + rd.ReadLine() + "\r\nStatus: active\r\n");
                wr.Flush();
            }
        });
        try
        {
            Assert.Equal("Domain: example.com\r\nStatus: active\r\n", Whois.Query("example.com", "127.0.0.1"));
        }
        finally { listener.Stop(); }
        // Without a server argument, a name for which no whois server is found is expected to give
        // null.
        Assert.Null(Whois.Query("localhost"));
    }

    // Runs a line client against a test's listener: Connected, a line each way, then Disconnected
    // when the listener closes the connection; a stopped listener's port gives Disconnected alone.
    static void LineEachWay(Func<int, BlockingCollection<string>, Action<string>> start)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var events = new BlockingCollection<string>();
        Action<string> send = start(port, events);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            // Stopping right after the accept frees the port, so the second start below finds
            // nothing listening.
            listener.Stop();
            Assert.Equal("Connected", Take(events));
            send("hello");
            var rd = new StreamReader(peer.GetStream());
            Assert.Equal("hello", rd.ReadLine());
            // The line goes out with CRLF, and the event is expected to carry it without the line
            // ending.
            byte[] line = Encoding.ASCII.GetBytes("world\r\n");
            peer.GetStream().Write(line, 0, line.Length);
            Assert.Equal("world", Take(events));
        }
        Assert.StartsWith("Disconnected", Take(events));

        events = new BlockingCollection<string>();
        start(port, events);
        Assert.StartsWith("Disconnected", Take(events));
    }

    [Fact]
    public void StdLineClientSendsAndReceivesLines()
    {
        LineEachWay((port, events) =>
        {
            var c = new Veltenex.Net.StdLineClient("127.0.0.1", port);
            c.Connected += (s, e) => events.Add("Connected");
            c.Data += (s, e) => events.Add(e.Data);
            c.Disconnected += (s, e) => events.Add("Disconnected " + e.Data);
            c.Connect();
            return c.Send;
        });
    }

    [Fact]
    public void ClientStdLineClientSendsAndReceivesLines()
    {
        LineEachWay((port, events) =>
        {
            // The same harness runs the line client from the Client namespace, so both classes are
            // held to the same behaviour.
            var c = new Veltenex.Net.Client.StdLineClient("127.0.0.1", port);
            c.Connected += (s, e) => events.Add("Connected");
            c.Data += (s, e) => events.Add(e.Data);
            c.Disconnected += (s, e) => events.Add("Disconnected " + e.Data);
            c.Connect();
            return c.Send;
        });
    }

    [Fact]
    public async Task Quake3ReadsTheMastersList()
    {
        using (var master = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            int port = ((IPEndPoint)master.Client.LocalEndPoint).Port;
            Task server = Task.Run(() =>
            {
                IPEndPoint from = null;
                byte[] query = master.Receive(ref from);
                // Code page 28591 maps each byte 0 to 255 to the char of the same value, so the
                // 0xFF bytes survive; 14 is the 4 marker bytes plus the 10 characters of
                // getservers.
                Assert.Equal("\xFF\xFF\xFF\xFFgetservers", Encoding.GetEncoding(28591).GetString(query, 0, 14));
                // Each entry is 4 address bytes and a port, high byte first: 0x6D38 = 27960 and
                // 0x6D39 = 27961, matching the asserts below.
                byte[] reply = Encoding.GetEncoding(28591).GetBytes("\xFF\xFF\xFF\xFFgetserversResponse\\\x01\x02\x03\x04\x6D\x38\\\x0A\x00\x00\x02\x6D\x39\\");
                master.Send(reply, reply.Length, from);
            });
            var list = Quake3.GetMasterList("127.0.0.1", port);
            await server;
            Assert.Equal(2, list.Count);
            Assert.Equal("1.2.3.4:27960", list[0].IP + ":" + list[0].Port);
            Assert.Equal("10.0.0.2:27961", list[1].IP + ":" + list[1].Port);

            // The server task has ended, so no reply comes back, and an empty list is expected
            // rather than an exception.
            Assert.Empty(Quake3.GetMasterList("127.0.0.1", port));
        }
    }

    [Fact]
    public void SyslogRaisesMessagesOnItsPort()
    {
        int port = FreeUdpPort();
        var messages = new BlockingCollection<SyslogMessage>();
        using (var syslog = new Syslog(port))
        {
            syslog.Message += (s, m) => messages.Add(m);
            // Run blocks, so it runs on its own thread; its exceptions are caught because an
            // unhandled one on a thread ends the test process.
            new Thread(() => { try { syslog.Run(); } catch (Exception) { } }).Start();
            using (var sender = new UdpClient())
            {
                // Only the second datagram has a <PRI> field: 34 = 4 * 8 + 2 gives facility 4,
                // Auth, and severity 2, expected as LogLevel.Critical; the text after "su: " is
                // expected as the message.
                foreach (string text in new[] { "no priority here: dropped", "<34>Oct 11 22:14:15 mymachine su: 'su root' failed" })
                {
                    byte[] datagram = Encoding.ASCII.GetBytes(text);
                    sender.Send(datagram, datagram.Length, "127.0.0.1", port);
                }
            }
            SyslogMessage msg = Take(messages);
            Assert.Equal(SyslogFacility.Auth, msg.Facility);
            Assert.Equal(LogLevel.Critical, msg.Severity);
            Assert.Equal("'su root' failed", msg.Message);
            Assert.Equal(IPAddress.Loopback, ((IPEndPoint)msg.Remote).Address);
            // No second message means the datagram without a priority was dropped.
            Assert.Empty(messages);
        }
    }

    // A NetFlow v5 datagram: the header, then 48 bytes a record; count is written into the header.
    static byte[] FlowDatagram(int count, int records, ushort firstSrcPort)
    {
        byte[] d = new byte[24 + 48 * records];
        // Version and count are 16-bit big-endian fields, so setting their low bytes is enough
        // while values stay under 256.
        d[1] = 5;
        d[3] = (byte)count;
        for (int r = 0; r < records; r++)
        {
            int o = 24 + 48 * r;
            new byte[] { 10, 0, 0, 1, 10, 0, 0, 2 }.CopyTo(d, o);
            d[o + 19] = 3;                                      // packets
            d[o + 22] = 1; d[o + 23] = 44;                      // bytes 300
            d[o + 26] = 3; d[o + 27] = 232;                     // first 1000
            d[o + 30] = 7; d[o + 31] = 208;                     // last 2000
            d[o + 32] = (byte)((firstSrcPort + r) >> 8); d[o + 33] = (byte)(firstSrcPort + r);
            // Byte 35 is the low byte of the destination port and byte 38 is the protocol, 6 for
            // TCP.
            d[o + 35] = 80;
            d[o + 38] = 6;
        }
        return d;
    }

    static NetFlow5Rec Next(NetFlow5 flows)
    {
        // Polls up to 100 times at 50 ms each; if nothing arrives, GetNext is still called and the
        // test sees what it returns.
        for (int i = 0; i < 100 && !flows.IsAvilable(); i++) Thread.Sleep(50);
        return flows.GetNext();
    }

    [Fact]
    public void NetFlow5QueuesTheRecordsOfWholeDatagrams()
    {
        int port = FreeUdpPort();
        using (var flows = new NetFlow5(port))
        using (var exporter = new UdpClient())
        {
            // The first datagram claims 1 record but holds 2; the asserts expect it to be dropped
            // whole, so the first record read comes from the second datagram, with source port
            // 1000.
            foreach (byte[] d in new[] { FlowDatagram(1, 2, 9000), FlowDatagram(2, 2, 1000) })
                exporter.Send(d, d.Length, "127.0.0.1", port);
            NetFlow5Rec rec = Next(flows);
            Assert.Equal("10.0.0.1", rec.IPSrc.ToString());
            Assert.Equal("10.0.0.2", rec.IPDest.ToString());
            Assert.Equal(1000, rec.src_port);
            Assert.Equal(80, rec.dest_port);
            Assert.Equal(6, rec.protocol);
            Assert.Equal(3u, rec.packets);
            Assert.Equal(300u, rec.bytes);
            Assert.Equal(1000u, rec.start);
            Assert.Equal(2000u, rec.last);
            Assert.Equal(IPAddress.Loopback, rec.router);
            Assert.Equal(1001, Next(flows).src_port);
            Assert.False(flows.IsAvilable());

            // With a queue limit of 1, only the first record of this two-record datagram is
            // expected; the 200 ms wait gives a late second record time to show up.
            flows.SetMaxQueue(1);
            byte[] two = FlowDatagram(2, 2, 2000);
            exporter.Send(two, two.Length, "127.0.0.1", port);
            Assert.Equal(2000, Next(flows).src_port);
            Thread.Sleep(200);
            Assert.False(flows.IsAvilable());
        }
    }

    [Fact]
    public void HSRPPacketConvertsTwentyBytesOnly()
    {
        // Fields in order: version 0, opcode, state, hello time, hold time, priority, group, a
        // reserved byte, 8 bytes of authentication data, then the 4-byte virtual IP.
        byte[] buffer = { 0, 1, 16, 3, 10, 100, 7, 0, (byte)'c', (byte)'i', (byte)'s', (byte)'c', (byte)'o', 0, 0, 0, 192, 168, 1, 254 };
        HSRPPacket packet = HSRPPacket.Convert(buffer);
        Assert.Equal(1, packet.OpCode);
        Assert.Equal(16, packet.State);
        Assert.Equal(3, packet.HelloTime);
        Assert.Equal(10, packet.HoldTime);
        Assert.Equal(100, packet.Priority);
        Assert.Equal(7, packet.Group);
        Assert.Equal("cisco", Encoding.ASCII.GetString(packet.AuthData, 0, 5));
        Assert.Equal("192.168.1.254", new IPAddress(packet.VirtualIP).ToString());
        // A length of 19 is expected to throw exactly Exception, since Assert.Throws does not
        // accept derived types.
        Assert.Throws<Exception>(() => HSRPPacket.Convert(buffer, 19));
    }
}
