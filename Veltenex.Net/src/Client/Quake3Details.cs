/*
 * Holds one game server's IP address and port as public fields.
 */
using System;
using System.Net;

namespace Veltenex.Net.Client
{
	public class Quake3Details
	{
		public IPAddress IP = null;
		public Int32 Port = 0;
		public Quake3Details(IPAddress IP, Int32 Port)
		{
			this.IP = IP;
			this.Port = Port;

		}
	}
}
