/*
 * Holds the IP address of one client, set by the constructor.
 */
using System.Net;
namespace Veltenex.Net
{
	public class HSRPClient
	{
		public IPAddress IP = null;
		public HSRPClient( IPAddress IP )
		{
			this.IP = IP;
		}
	}
}
