/*
 * Event arguments for a received HSRP datagram: the sending router's address and port, the virtual
 * IP, and the decoded HSRPPacket.
 */
using System;
using System.Net;

namespace Veltenex.Net
{
	public class HSRPEventRecv : System.EventArgs
	{
		public System.Net.IPAddress RouterIP = null;
		public Int32 RouterPort = 0;
		public IPAddress VirtualIP = null;
		public HSRPPacket Packet = null;

		public HSRPEventRecv( System.Net.IPAddress RouterIP, Int32 RouterPort, IPAddress VirtualIP, HSRPPacket Packet )
		{
			this.RouterIP = RouterIP;
			this.RouterPort = RouterPort;
			this.VirtualIP = VirtualIP;
			this.Packet = Packet;
		}
	}
}
