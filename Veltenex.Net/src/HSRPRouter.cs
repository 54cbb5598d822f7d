using System.Net;
namespace Veltenex.Net
{
	/// <summary>
	/// Holds only the IP address of one HSRP router.
	/// </summary>
	public class HSRPRouter
	{
		public IPAddress IP = null;
		public HSRPRouter( IPAddress IP )
		{
			this.IP = IP;
		}
	}
}
