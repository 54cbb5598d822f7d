/*
 * Holds one decoded flow record as public fields filled in by NetFlow5's worker; src and dest keep
 * the first wire byte in their low bits.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Veltenex.Net.Server
{
	public class NetFlow5Rec : EventArgs
	{
        public IPAddress router;
        public uint seq;
        public uint src;
        public uint dest;
        public uint nexthop;
        public uint if_in;
        public uint if_out;
        public uint packets;
        public uint bytes;
        public uint start;
        public uint last;
        public ushort src_port;
        public ushort dest_port;
        public ushort flags;
        public ushort protocol;
        public ushort tos;
        public ushort as_source;
        public ushort as_dest;
        public uint mask_source;
        public uint mask_dest;

        /// <summary>
        /// Builds a new IPAddress from src on each read, so a src whose bytes from lowest up are
        /// 10, 0, 0, 1 reads as 10.0.0.1.
        /// </summary>
        public IPAddress IPSrc
        {
            get 
            {
                return new IPAddress(src);
            }
        }
        public IPAddress IPDest
        {
            get
            {
                return new IPAddress(dest);
            }
        }
        public NetFlow5Rec()
		{
		}
	}
}
