using System;

namespace Veltenex.Net
{
	/// <summary>
	/// Standardized UDP Ports
	/// </summary>
	public class UDPPorts
	{
		public const Int32 DNS = 53;
		public const Int32 HSRP = 1985;
		/// <summary>
		/// Instances hold nothing; use the constants directly.
		/// </summary>
		public UDPPorts()
		{ }
	}
}
