using System;
using System.Net;

namespace Veltenex.Net
{
	/// <summary>
	/// Event data pairing an HSRP virtual router with one client address.
	/// </summary>
	public class HSRPEventClient : System.EventArgs
	{
		public HSRPRouter VRouter = null; //The HSRP Router its connected too
		public System.Net.IPAddress ClientIP = null; //Client IP

		public HSRPEventClient( HSRPRouter VRouter, IPAddress ClientIP )
		{
			this.VRouter = VRouter;
			this.ClientIP = ClientIP;
		}
	}
}
