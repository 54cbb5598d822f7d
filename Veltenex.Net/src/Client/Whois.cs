/*
 * Runs WHOIS lookups over TCP: one overload sends a query line to a given server and returns the
 * whole reply, the other picks the server from the query's last label.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace Veltenex.Net.Client
{
	public class Whois
	{
		public static string Query( string Query, string Server )
		{
			TcpClient WhoisClient = new System.Net.Sockets.TcpClient(Server, Veltenex.Net.TCPPorts.Whois);
			StreamWriter wr = new StreamWriter(WhoisClient.GetStream());
			StreamReader rd = new StreamReader(WhoisClient.GetStream());
			string ret = null;
			wr.WriteLine(Query);
			wr.Flush();

			// Blocks until the server closes the connection, which marks the reply's end.
			ret = rd.ReadToEnd();
			WhoisClient.Close();
			return ret;
		}
		public static string Query( string Query )
		{
			int last=Query.LastIndexOf('.');
			// For a.b.org the label is org; no dot, or only a leading one, returns null.
			if( last > 0 )
			{
				string Second = Query.Substring(last+1, Query.Length-last-1);
				return Veltenex.Net.Client.Whois.Query( Query, Second+".whois-servers.net" );
			}
			else
				return null;
		}
	}
}
