/*
 * Keeps one line-based TCP connection open on two background threads and reports it through
 * events. Connect starts a reader thread, which opens the connection, starts a writer thread on
 * it, raises Connected and then raises Data for every received line. A read failure or end of
 * stream raises Disconnected and aborts the writer. Send queues a line under a lock and pulses the
 * writer, so lines can be queued before the connection exists.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Veltenex.Net
{
	public class StdLineClient
	{
		public event EventHandler Connected;
		public event EventHandler<StdLineClientEventData> Disconnected;
		public event EventHandler<StdLineClientEventData> Data;
		private System.Threading.Thread ThdReader = null;
		private System.Threading.Thread ThdWriter = null;
		/// <summary>
		/// Lock object and queue shared by Send and the writer; the writer also waits on it.
		/// </summary>
		private Queue<string> Commands = new Queue<string>();
		private string Host = null;
		private Int32 Port = 0;
		public StdLineClient( string Host, Int32 Port )
		{
			this.Host = Host;
			this.Port = Port;
			
		}
		
		public void Connect()
		{		
			// Connecting happens on the new thread, so a failure to connect is reported through
			// Disconnected, not thrown here.
			ThdReader = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Reader));
			ThdReader.Name = "StdLineClient::Reader(" + Host + ", " + Port.ToString() + ")";
			ThdReader.Start();
		}
		public void Send( string data )
		{
			lock( Commands )
			{
				Commands.Enqueue(data);
				// Wakes a writer blocked in Monitor.Wait; if it is not waiting, it finds the line
				// on its next pass.
				System.Threading.Monitor.Pulse(Commands);
			}
		}
		private void Reader(Object obj)
		{
			TcpClient Cli = null;
			 
			
			
			try
			{
				Cli = new TcpClient(Host, Port);
				System.IO.TextReader ReadFrom = new System.IO.StreamReader( Cli.GetStream() );
				ThdWriter = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Writer));
				ThdWriter.Name = "StdLineClient::Writer(" + Host + ", " + Port.ToString() + ")";
				ThdWriter.Start(Cli);
				
				if(Connected!=null)
				{
					Connected(this, new System.EventArgs() );
				}
				while(true)
				{
					String Str = ReadFrom.ReadLine();
					// A closed connection ends reading like any other failure.
					if( Str == null ) throw new System.IO.EndOfStreamException();

					// Data handlers run on the reader thread and hold up the next ReadLine.
					if( Data!=null )
					{
						Data( this, new StdLineClientEventData(Str) );
					}
					
				}
			}
			catch( System.Exception e)
			{
				if(Disconnected!=null)
				{
					// Data here holds the exception message, not a received line.
					Disconnected( this, new StdLineClientEventData(e.Message) );
				}
				
			}
			finally
			{
				//Aborting a Thread may fail; it's ok !
				if(ThdWriter!=null)
				{
					ThdWriter.Abort();
					ThdWriter = null;
				}
			}
		}
		private void Writer(Object obj)
		{
			TcpClient Cli = (TcpClient)obj;

			try
			{
				System.IO.TextWriter WriteTo = new System.IO.StreamWriter( Cli.GetStream() );
				// Lines are terminated with CR LF regardless of platform.
				WriteTo.NewLine = "\r\n";
				while(true)
				{
					String data = null;
					lock( Commands )
					{
						// Wait releases the lock until pulsed; data is then still null, so the
						// loop repeats and dequeues on the next pass.
						if( Commands.Count > 0 )
							data = Commands.Dequeue();
						else
							System.Threading.Monitor.Wait(Commands);
					}
					if( data != null )
					{
						System.Console.WriteLine( "Sending: " + data );
						WriteTo.WriteLine( data );
						WriteTo.Flush();
					}
				}
			}
			catch( Exception )
			{
			}
			finally
			{
				// Closing the client ends the reader's connection too, so a writer failure
				// surfaces as Disconnected.
				Cli.Close();
			}
		}
	}
}
