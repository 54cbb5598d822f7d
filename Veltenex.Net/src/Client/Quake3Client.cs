using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Veltenex.Net.Client
{
	/// <summary>
	/// Sends connectionless Quake 3 packets (four 0xFF bytes, then ASCII text) to one server over
	/// UDP and waits for its answers.
	/// </summary>
	public class Quake3Client
	{
		private UdpClient Cli = new UdpClient();
		private IPEndPoint Server = null;
		public Quake3Client( Quake3Details Details )
		{
			Server = new IPEndPoint(Details.IP, Details.Port);
		}
		public void SendCommand( string Command )
		{
			byte[] packet = new byte[4 + Command.Length];
			for( int i = 0; i < 4; i++ )
				packet[i] = 0xFF;
			Encoding.ASCII.GetBytes(Command, 0, Command.Length, packet, 4);
			Cli.Send(packet, packet.Length, Server);
		}
		/// <summary>
		/// Returns the next datagram without its four 0xFF bytes. Throws a SocketException with
		/// SocketError.TimedOut when nothing arrives in time.
		/// </summary>
		public byte[] WaitResponse( int milliseconds )
		{
			if( !Cli.Client.Poll(milliseconds * 1000, SelectMode.SelectRead) )
				throw new SocketException((int)SocketError.TimedOut);
			IPEndPoint From = null;
			byte[] data = Cli.Receive(ref From);
			byte[] ret = new byte[data.Length - 4];
			Array.Copy(data, 4, ret, 0, ret.Length);
			return ret;
		}
	}
}
