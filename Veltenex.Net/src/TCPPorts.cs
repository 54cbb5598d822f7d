using System;

namespace Veltenex.Net
{
	/// <summary>
	/// Standardized TCP Ports for network connections
	/// </summary>
	public class TCPPorts
	{
		public const Int32 SMTP = 25;
		/// <summary>
		/// Whois.Query connects on this port.
		/// </summary>
		public const Int32 Whois = 43;
		public const Int32 DNS = 53;
		public const Int32 HTTP = 80;
		public const Int32 POP3 = 110;
		/// <summary>
		/// Instances hold nothing; use the constants.
		/// </summary>
		public TCPPorts(){ }
	}
}
