/*
 * Picks a job from the first argument and runs it with the rest: a whois lookup, a Quake 3 master
 * list, a line-based TCP session between the console and a peer, a syslog listener, a NetFlow v5
 * collector that keeps a running byte total, or an update check. Each case parses its own
 * arguments. The line job lasts until input ends or the peer disconnects, and the netflow job
 * never returns.
 */
using System;
using System.Threading;
using Veltenex;
using Veltenex.Types;
using Veltenex.Net.Client;
using Veltenex.Net.Server;
using Veltenex.Updater;

/// <summary>
/// Runs one job of the three libraries against its peer; README.md lists the commands.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // With no arguments the empty string falls to the default case, which prints usage and
        // returns 1.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "whois":
                string answer = args.Length > 2 ? Whois.Query(args[1], args[2]) : Whois.Query(args[1]);
                // A null answer is taken to mean that no whois server was found for the query.
                Console.WriteLine(answer ?? "No whois server for " + args[1]);
                return 0;
            case "quake3":
                foreach (Quake3Details server in Quake3.GetMasterList(args[1], int.Parse(args[2])))
                    Console.WriteLine(server.IP + ":" + server.Port);
                return 0;
            case "line":
                var line = new Veltenex.Net.StdLineClient(args[1], int.Parse(args[2]));
                line.Connected += (s, e) => Console.WriteLine("Connected");
                line.Data += (s, e) => Console.WriteLine(e.Data);
                // Exiting here is needed because the main thread stays blocked in Console.ReadLine
                // below after the peer goes away.
                line.Disconnected += (s, e) => { Console.WriteLine("Disconnected: " + e.Data); Environment.Exit(0); };
                line.Connect();
                for (string text; (text = Console.ReadLine()) != null; )
                    line.Send(text);
                return 0;
            case "syslog":
                var syslog = new Syslog(int.Parse(args[1]));
                syslog.Message += (s, m) => Console.WriteLine("{0}.{1} from {2}: {3}", m.Facility, m.Severity, m.Remote, m.Message);
                // Run blocks, so it gets its own thread; that thread is a foreground thread, so
                // the process stays up after Main returns 0.
                new Thread(syslog.Run).Start();
                return 0;
            case "netflow":
                var flows = new NetFlow5(int.Parse(args[1]));
                var total = new BytesCounter();
                // This loop has no exit, so the case never falls through to the next label.
                while (true)
                {
                    while (flows.IsAvilable())
                    {
                        NetFlow5Rec r = flows.GetNext();
                        // BytesCounter's + operator takes the record's uint byte count, and
                        // ToHuman prints the running total.
                        total += r.bytes;
                        Console.WriteLine("{0}: {1}:{2} -> {3}:{4} protocol {5}, {6} packets, {7} bytes; total {8}",
                            r.router, r.IPSrc, r.src_port, r.IPDest, r.dest_port, r.protocol, r.packets, r.bytes, total.ToHuman());
                    }
                    Thread.Sleep(100);
                }
            case "update":
                SConfig.Title = "Veltenex example";
                // A fourth argument of force makes the run fetch the feed; per the tests, an
                // unforced first run only counts itself.
                Update.Run(new UpdateProfile { UpdateURL = args[1], Version = new Version(args[2]) }, args.Length > 3 && args[3] == "force");
                return 0;
            default:
                Console.WriteLine("usage: Example whois QUERY [SERVER] | quake3 HOST PORT | line HOST PORT | syslog PORT | netflow PORT | update URL VERSION [force]");
                return 1;
        }
    }
}
