/*
 * Collects NetFlow version 5 export datagrams on a UDP port and turns each flow record into a
 * NetFlow5Rec held in a bounded queue for polling. The constructor binds the socket and starts a
 * worker thread running Run, which receives datagrams, checks the header's record count against
 * the datagram length, decodes the records and enqueues them. Consumers poll with IsAvilable and
 * then GetNext; both take the queue's lock, as the worker does when adding. Quit and Dispose stop
 * the worker by aborting it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;

namespace Veltenex.Net.Server
{
	public class NetFlow5 : IDisposable
	{
        /// <summary>
        /// Started in the constructor, so settings such as MaxQueue can only change after receiving
        /// has begun.
        /// </summary>
        private System.Threading.Thread worker;
        Socket sock;
        /// <summary>
        /// Local endpoint the socket is bound to: every interface on the chosen port.
        /// </summary>
        IPEndPoint allow;
        // THE QUEUE:
        Queue<NetFlow5Rec> queue;
        /// <summary>
        /// Default cap on queued records; the worker reads it for each record, so a change applies
        /// from the next record on.
        /// </summary>
        int _MaxQueue = 5000;
        public void SetMaxQueue(int MaxQueue)
        {
            this.MaxQueue = MaxQueue;
        }
        int _Port = 5000;
		public NetFlow5( int port )
		{
            // Must be set before the endpoint below, which reads it through the Port property.
            _Port = port;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            allow = new IPEndPoint(IPAddress.Any, Port);
            // A port already in use makes Bind throw here, before the worker starts.
            sock.Bind(allow);

            queue = new Queue<NetFlow5Rec>();
            worker = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
            worker.Name = "NetFlow(" + port.ToString() + ")";
            worker.Start();
		}
        public void Dispose()
        {
            // Stops the worker before closing the socket and leaves both fields null, so the
            // object cannot be used afterwards.
            worker.Abort();
            worker = null;
            sock.Close();
            sock = null;
        }
        public void Quit()
        {
            // Only stops the worker; the socket stays bound and records already queued can still
            // be read with GetNext.
            worker.Abort();
        }
        public bool IsAvilable()
        {
            lock (queue)
            {
                if (queue.Count < 1) return false;
                else return true;
            }
        }
        public NetFlow5Rec GetNext()
        {
            // Queue.Dequeue throws on an empty queue, so check IsAvilable first; with a single
            // consumer the answer holds, since only GetNext removes items.
            lock (queue) return queue.Dequeue();
        }
        public int MaxQueue
        {
            get
            {
                return _MaxQueue;
            }
            set
            {
                _MaxQueue = value;
            }
        }
        private void Run()
        {
            // Overwritten by each ReceiveFrom with that datagram's sender, which later fills the
            // router field.
            EndPoint EP = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] data = new byte[65535];
                int recv = sock.ReceiveFrom(data, ref EP);

                // The header is 24 bytes and each record 48; datagrams shorter than a header are
                // skipped.
                int header_size = 24;
                int rec_size = 48;
                // any reason to look at it?
                if (recv < header_size) continue;
                // get the numbers out!
                ushort ver = data[0];
                // Header fields are big-endian: each is built by shifting left 8 bits and OR-ing
                // in the next byte.
                ver <<= 8;
                ver |= data[1];
                // count, bytes 2 to 3, gives the number of records that follow.
                ushort count = data[2];
                count <<= 8;
                count |= data[3];
                uint uptime = data[4];
                uptime <<= 8;
                uptime |= data[5];
                uptime <<= 8;
                uptime |= data[6];
                uptime <<= 8;
                uptime |= data[7];
                uint curtime = data[8];
                curtime <<= 8;
                curtime |= data[9];
                curtime <<= 8;
                curtime |= data[10];
                curtime <<= 8;
                curtime |= data[11];
                uint sec = data[12];
                sec <<= 8;
                sec |= data[13];
                sec <<= 8;
                sec |= data[14];
                sec <<= 8;
                sec |= data[15];
                uint nsec = data[16];
                nsec <<= 8;
                nsec |= data[17];
                nsec <<= 8;
                nsec |= data[18];
                nsec <<= 8;
                nsec |= data[19];
                uint seq = data[20];
                uint eng_type = data[21];
                ushort eng_id = data[22];
                eng_id <<= 8;
                eng_id |= data[23];
                // The length must be exactly 24 + 48 × count: count 30 needs 24 + 1440 = 1464
                // bytes, and any other length drops the whole datagram.
                if (recv != ((count * rec_size) + header_size))
                {
                    Console.WriteLine("Wont Accept Packet Length is Wrong");
                    continue;
                }
                // Record i starts at offset 24 + 48 × i; the offsets below are relative to that
                // start.
                for (int i = 0; i < count; i++)
                {
                    NetFlow5Rec flow = new NetFlow5Rec();
                    // The three addresses are built from byte 3 down to byte 0, so the first wire
                    // byte is the low byte and new IPAddress(src) yields wire order: bytes
                    // 10,0,0,1 give 10.0.0.1.
                    flow.src = data[header_size + (rec_size * i) + (3)];
                    flow.src <<= 8;
                    flow.src |= data[header_size + (rec_size * i) + (2)];
                    flow.src <<= 8;
                    flow.src |= data[header_size + (rec_size * i) + (1)];
                    flow.src <<= 8;
                    flow.src |= data[header_size + (rec_size * i) + (0)];
                    flow.dest = data[header_size + (rec_size * i) + (7)];
                    flow.dest <<= 8;
                    flow.dest |= data[header_size + (rec_size * i) + (6)];
                    flow.dest <<= 8;
                    flow.dest |= data[header_size + (rec_size * i) + (5)];
                    flow.dest <<= 8;
                    flow.dest |= data[header_size + (rec_size * i) + (4)];
                    flow.nexthop = data[header_size + (rec_size * i) + (11)];
                    flow.nexthop <<= 8;
                    flow.nexthop |= data[header_size + (rec_size * i) + (10)];
                    flow.nexthop <<= 8;
                    flow.nexthop |= data[header_size + (rec_size * i) + (9)];
                    flow.nexthop <<= 8;
                    flow.nexthop |= data[header_size + (rec_size * i) + (8)];
                    // Interface indexes at 12 to 15, and the counters and times after them, are
                    // big-endian, unlike the addresses above.
                    flow.if_in = data[header_size + (rec_size * i) + (12)];
                    flow.if_in <<= 8;
                    flow.if_in |= data[header_size + (rec_size * i) + (13)];
                    flow.if_out = data[header_size + (rec_size * i) + (14)];
                    flow.if_out <<= 8;
                    flow.if_out |= data[header_size + (rec_size * i) + (15)];
                    // packets (16 to 19) and bytes (20 to 23) are 32-bit counts: 0,0,1,0 gives
                    // 256.
                    flow.packets = data[header_size + (rec_size * i) + (16)];
                    flow.packets <<= 8;
                    flow.packets |= data[header_size + (rec_size * i) + (17)];
                    flow.packets <<= 8;
                    flow.packets |= data[header_size + (rec_size * i) + (18)];
                    flow.packets <<= 8;
                    flow.packets |= data[header_size + (rec_size * i) + (19)];
                    flow.bytes = data[header_size + (rec_size * i) + (20)];
                    flow.bytes <<= 8;
                    flow.bytes |= data[header_size + (rec_size * i) + (21)];
                    flow.bytes <<= 8;
                    flow.bytes |= data[header_size + (rec_size * i) + (22)];
                    flow.bytes <<= 8;
                    flow.bytes |= data[header_size + (rec_size * i) + (23)];
                    // last comes from offsets 28 to 31 and start from 24 to 27.
                    flow.last = data[header_size + (rec_size * i) + (28)];
                    flow.last <<= 8;
                    flow.last |= data[header_size + (rec_size * i) + (29)];
                    flow.last <<= 8;
                    flow.last |= data[header_size + (rec_size * i) + (30)];
                    flow.last <<= 8;
                    flow.last |= data[header_size + (rec_size * i) + (31)];
                    flow.start = data[header_size + (rec_size * i) + (24)];
                    flow.start <<= 8;
                    flow.start |= data[header_size + (rec_size * i) + (25)];
                    flow.start <<= 8;
                    flow.start |= data[header_size + (rec_size * i) + (26)];
                    flow.start <<= 8;
                    flow.start |= data[header_size + (rec_size * i) + (27)];
                    // Ports are 16-bit big-endian at 32 to 35; offset 36 is not read.
                    flow.src_port = data[header_size + (rec_size * i) + (32)];
                    flow.src_port <<= 8;
                    flow.src_port |= data[header_size + (rec_size * i) + (33)];
                    flow.dest_port = data[header_size + (rec_size * i) + (34)];
                    flow.dest_port <<= 8;
                    flow.dest_port |= data[header_size + (rec_size * i) + (35)];
                    // flags, protocol and type of service are single bytes at 37 to 39, AS numbers
                    // 16-bit at 40 to 43, and the two mask lengths single bytes at 44 and 45.
                    flow.flags = data[header_size + (rec_size * i) + (37)];
                    flow.protocol = data[header_size + (rec_size * i) + (38)];
                    flow.tos = data[header_size + (rec_size * i) + (39)];
                    flow.as_source = data[header_size + (rec_size * i) + (40)];
                    flow.as_source <<= 8;
                    flow.as_source |= data[header_size + (rec_size * i) + (41)];
                    flow.as_dest = data[header_size + (rec_size * i) + (42)];
                    flow.as_dest <<= 8;
                    flow.as_dest |= data[header_size + (rec_size * i) + (43)];
                    flow.mask_source = data[header_size + (rec_size * i) + (44)];
                    flow.mask_dest = data[header_size + (rec_size * i) + (45)];
                    // On this IPv4 socket the endpoint text reads address:port, so the part before
                    // the first colon is the exporter's address; every record of one datagram gets
                    // the same router.
                    flow.router = IPAddress.Parse(EP.ToString().Split(':')[0]);
                    // The worker and the polling caller share the queue, so both take its lock.
                    lock (queue)
                    {
                        //If the queue is super double full, drop any more packets on the items
                        if (queue.Count >= MaxQueue)
                        continue;
                        // The continue above skips only this record and releases the lock; later
                        // records of the same datagram are still tried.
                        queue.Enqueue(flow);
                    }
                }
            }
        }
        public int Port
        {
            get
            {
                // Read-only; fixed by the constructor.
                return _Port;
            }
        }
	}
}
