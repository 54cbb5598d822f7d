using System;

/// <summary>
/// Stand-ins for the servers the example's whois and quake3 commands ask, which can't be had here:
/// "Stubs whois RECORDS-FILE" and "Stubs quake3 PORT ADDRESS:PORT...".
/// </summary>
static class Stubs
{
    static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "whois":
                WhoisServer.Serve(args[1]);
                return 0;
            case "quake3":
                Quake3Master.Serve(int.Parse(args[1]), args, 2);
                return 0;
            default:
                Console.WriteLine("usage: Stubs whois RECORDS-FILE | quake3 PORT ADDRESS:PORT...");
                return 1;
        }
    }
}
