/*
 * Event arguments carrying a received line or a disconnect reason.
 */
using System;
namespace Veltenex.Net
{
	public class StdLineClientEventData : System.EventArgs
	{
		public string Data;

		public StdLineClientEventData(string Data)
		{
			this.Data = Data;
		}
	}
}
