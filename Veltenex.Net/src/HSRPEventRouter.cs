using System;

namespace Veltenex.Net
{
	/// <summary>
	/// Event data naming the HSRP virtual router an event concerns.
	/// </summary>
	public class HSRPEventRouter : System.EventArgs
	{
		public HSRPRouter VRouter = null; //The HSRP Router its connected too
		public HSRPEventRouter( HSRPRouter VRouter )
		{
			this.VRouter = VRouter;
		}
	}
}
