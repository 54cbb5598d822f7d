/*
 * Receives syslog datagrams on a UDP port and raises Message for each one it can parse. The
 * constructor binds the socket, and Run then loops on the caller's thread, blocking for each
 * datagram. Datagrams that do not fit the expected shape are dropped without notice, while any
 * exception ends Run by rethrowing. Dispose closes the socket.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace Veltenex.Net.Server
{
    public class Syslog : IDisposable
    {
        // create an event to listen to
        public event EventHandler<SyslogMessage> Message;

        private Socket Sock = null;
        private volatile bool DoExit = false;

        public Syslog(int port)
        {
            Sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            Sock.Bind(new IPEndPoint(IPAddress.Any,port));
        }
        public void Dispose()
        {
            Sock.Close();
        }
        public void Run()
        {
            while (!DoExit)
            {
                try
                {
                    SyslogMessage msg = new SyslogMessage();
                    //  we will receive from all IP addresses on this port
                    EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                    // get from the port
                    byte[] buf = new byte[65535];
                    int bytelen = Sock.ReceiveFrom(buf, ref ep);

                    // Encoding.ASCII turns bytes above 127 into question marks.
                    string sysLog = Encoding.ASCII.GetString(buf, 0, bytelen);

                    int start = sysLog.IndexOf('<');
                    int end = sysLog.IndexOf('>');
                    // A missing bracket, or a '>' before the '<', drops the datagram.
                    if (start < 0 || end <= start) continue;

                    string sFacSev = sysLog.Substring(start + 1, end - start - 1);
                    int valFacSev;
                    if (!int.TryParse(sFacSev, out valFacSev)) continue;

                    // The priority is facility × 8 + severity: <34> gives facility 4 and severity
                    // 2.
                    msg.Facility = (SyslogFacility)(valFacSev / 8);
                    msg.Severity = (LogLevel)(valFacSev % 8);

                    start = sysLog.IndexOf(':');
                    if (start < 0) continue;
                    // The message text is whatever follows the first ': ' after the first ':';
                    // datagrams without such a pair are dropped.
                    end = sysLog.IndexOf(": ", start + 1);
                    if (end < 0) continue;

                    String sHost = sysLog.Substring(start + 1, end - start - 1);

                    msg.Message = sysLog.Substring(end + 2);
                    msg.Remote = ep;

                    // Handlers run on Run's thread and delay the next receive until they return.
                    if (Message != null) Message(this, msg);
                }
                catch (Exception err)
                { throw err; }
            }
        }
    }

	public class SyslogMessage : System.EventArgs
	{
		public EndPoint Remote = null;
		public SyslogFacility Facility = SyslogFacility.Kernel;
		public LogLevel Severity = LogLevel.Emergency;
		/// <summary>
		/// Taken when the object is constructed, and Run constructs it before waiting for the
		/// datagram.
		/// </summary>
		public DateTime TimeStamp = DateTime.Now;
		public string Message = String.Empty;
		public SyslogMessage()
		{
		}
	}
}
