using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Stand-in for a whois server: on TCP port 43 (TCPPorts.Whois) it reads one query line and writes
/// the records of a text file whose first line contains the query (records are separated by blank
/// lines), or a no-match line, then closes.
/// </summary>
static class WhoisServer
{
    public static void Serve(string recordsFile)
    {
        string[] records = File.ReadAllText(recordsFile).Replace("\r\n", "\n").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
        var listener = new TcpListener(IPAddress.Any, Veltenex.Net.TCPPorts.Whois);
        listener.Start();
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                string query = new StreamReader(client.GetStream()).ReadLine().Trim();
                var matches = new List<string>();
                foreach (string record in records)
                    if (query.Length > 0 && record.Split('\n')[0].IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                        matches.Add(record.Trim('\n'));
                var writer = new StreamWriter(client.GetStream());
                writer.Write(matches.Count > 0 ? string.Join("\n\n", matches) + "\n" : "No match for \"" + query + "\".\n");
                writer.Flush();
            }
        }
    }
}
