/*
 * Decodes a 20-byte HSRP datagram into public fields: eight single-byte header values at offsets 0
 * to 7, eight authentication bytes at 8 to 15, and the virtual address in the last four.
 */
using System;

namespace Veltenex.Net
{
	// http://www.cisco.com/univercd/cc/td/doc/product/lan/cat5000/rel_5.5/hsrphash.htm > for HSRP information
	public class HSRPPacket
	{
		public Byte Version = 0;
		public Byte OpCode = 0;
		public Byte State = 0;
		public Byte HelloTime = 0;
		public Byte HoldTime = 0;
		public Byte Priority = 0;
		public Byte Group = 0;
		public Byte Reserved = 0;
		public Byte[] AuthData = new Byte[8];
		public UInt32 VirtualIP = 0;

		public HSRPPacket()
		{
		}

		public static HSRPPacket Convert( Byte[] buffer, Int32 Size )
		{
			// Any other size throws, so callers pass the received byte count, not the buffer's
			// capacity.
			if( Size!=20 )
				throw new System.Exception("Not an HSRP Packet");

			HSRPPacket re = new HSRPPacket();
			re.Version = buffer[0];
			re.OpCode = buffer[1];
			re.State = buffer[2];
			re.HelloTime = buffer[3];
			re.HoldTime = buffer[4];
			re.Priority = buffer[5];
			re.Group = buffer[6];
			re.Reserved = buffer[7];
			for( int i = 0; i < 8; i++ ) //8 byte auth data
				re.AuthData[i] = buffer[8+i];
			// Byte 16 lands in the low bits, so new IPAddress(VirtualIP) gives the octets in wire
			// order.
			re.VirtualIP = (UInt32)buffer[16] | (UInt32)buffer[17] << 8 | (UInt32)buffer[18] << 16 | (UInt32)buffer[19] << 24;   //Last 4 bytes for the ip
			return re;
		}
		public static HSRPPacket Convert( Byte[] buffer )
		{
			return( Convert( buffer, buffer.Length ) );
		}

	}
}
