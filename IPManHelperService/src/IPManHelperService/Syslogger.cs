/*
 * Receives syslog messages on UDP and TCP port 514 and inserts each one as a row of LogData
 * through the service's OleDb connection. Syslogger runs one background thread per transport. The
 * TCP listener gives every accepted socket to a TcpReceiver, which reads it on its own background
 * thread and calls back into SaveSyslog. Failures are written to the Windows event log instead of
 * being rethrown.
 */
namespace IPManHelperService
{
	using System;
	using System.Net.Sockets;
	using System.Net;
	using System.Threading;
	using System.Data.OleDb;
	using System.Diagnostics;

	/// <summary>
	/// Set socket and parent before calling Process, because Recv returns at once without a socket
	/// and reports every read through the parent.
	/// </summary>
	public class TcpReceiver
	{
		
		public void Recv( )
		{
			if( soTcp == null )
				return;
			while( soTcp.Connected )
			{
				Byte []RecvBuf = new Byte[2048];
				int RecvLength = 0;
				try
				{
					// One read of up to 2048 bytes is stored as one message, whatever framing the
					// sender used. A SocketException leaves the length at zero, which ends the
					// loop.
					RecvLength = soTcp.Receive(RecvBuf, RecvBuf.Length, SocketFlags.None);
				}
				catch( SocketException )
				{
				}
				// A zero-length read means the peer closed or reset the connection, which ends the loop.
				if( RecvLength > 0 )
				{
					string strRecv = System.Text.Encoding.ASCII.GetString( RecvBuf, 0, RecvLength );
					_parent.SaveSyslog( strRecv, ((IPEndPoint)soTcp.RemoteEndPoint).Address.ToString());
				}
				else
					break;
			}
			soTcp.Close();
		}
		
		public Socket socket
		{
			set{ soTcp = value;	 }
		}
		
		public Syslogger parent
		{
			set { _parent = value;	}
		}
		
		public void Process()
		{
			Thread threadRecv = new Thread( new ThreadStart( this.Recv ) );
			// A client that stays connected does not keep the stopped service running.
			threadRecv.IsBackground = true;
			threadRecv.Start();
		}
		private Socket soTcp = null;
		private Syslogger	_parent = null;
	}
	
	
	public class Syslogger
	{
		const int SYSLOGPORT_UDP=514;
		const int SYSLOGPORT_TCP=514;
		private OleDbConnection _conn ;
		private Thread udpSyslogThread = null;
		private Thread tcpSyslogThread = null;
		private EventLog log = null;

		public Syslogger( OleDbConnection conn )
		{
			_conn = conn;
			log = new EventLog("Syslogger", ".", "IpManHelperService");
			try
			{
				// The threads are only created here and do nothing until Start. Because they are
				// background threads, they do not keep the process alive.
				udpSyslogThread = new Thread( new ThreadStart( StartReceiveFrom ) );
				udpSyslogThread.IsBackground = true;
				
				tcpSyslogThread = new Thread( new ThreadStart( StartListen ) );
				tcpSyslogThread.IsBackground = true;
			}
			catch( Exception  exp )
			{
				log.WriteEntry( exp.Message );
			}
		}
		
		public void Start()
		{
			try
			{
				udpSyslogThread.Start();
				tcpSyslogThread.Start();
			}
			catch( Exception exp )
			{
				log.WriteEntry( "Logger stoped abnormally:" + exp.Message );
				udpSyslogThread.Abort();
				tcpSyslogThread.Abort();
			}
		}
		
		public void Stop()
		{
			udpSyslogThread.Abort();
			tcpSyslogThread.Abort();
		}
		/// <summary>
		/// Listens only on the first address that DNS returns for the local host name, and if that
		/// lookup fails the thread ends and no TCP syslog is taken. Any error while accepting stops
		/// the listener, logs the error and ends the loop.
		/// </summary>
		public void StartListen()
		{
			IPHostEntry iphostentFrom;
			try
			{
				iphostentFrom = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()); 
			}
			catch( Exception )
			{
				return;
			}

			TcpListener  listener = new TcpListener( iphostentFrom.AddressList[0], SYSLOGPORT_TCP );
			try
			{
				listener.Start();
				while( true )
				{
					TcpReceiver tcpRecv = new TcpReceiver();
					tcpRecv.socket = listener.AcceptSocket();
					tcpRecv.parent = this;
					tcpRecv.Process();
				}
				
			}
			catch( Exception exp )
			{
				listener.Stop();
				log.WriteEntry( exp.Message );
			}
		}
		
		
		public void StartReceiveFrom()
		{
			try
			{
				Socket soUdp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

				/* Get the endpoint */

				IPHostEntry iphostentFrom;
				try
				{
					iphostentFrom = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()); 
				}
				catch( Exception )
				{
					return;
				}
				IPEndPoint ipendpointFrom = new IPEndPoint(iphostentFrom.AddressList[0], SYSLOGPORT_UDP );
	
				soUdp.Bind( ipendpointFrom );
				
				
				while(true)
				{
					Byte []RecvBuf = new Byte[2048];
					
					IPEndPoint ipendpoint = new IPEndPoint(iphostentFrom.AddressList[0], SYSLOGPORT_UDP );
					
					EndPoint endpoint = ipendpoint;

					// ReceiveFrom replaces the endpoint with the sender's, and that address
					// becomes the source column. Each datagram gets a fresh 2048-byte buffer.
					int RecvLength = soUdp.ReceiveFrom( RecvBuf, ref endpoint );
					if( RecvLength > 0 )
					{
						string strRecv = System.Text.Encoding.ASCII.GetString( RecvBuf, 0, RecvLength );
						SaveSyslog( strRecv, ((IPEndPoint)endpoint).Address.ToString() );
					}
				}
			}
			catch( Exception exp )
			{
				log.WriteEntry( "A Socket Exception has occurred!" + exp.ToString() );
			}
		}
		
		public void SaveSyslog( string strRecv, string strIp )
		{
			if( _conn == null )
				return;

			// 写日志
			// The UDP, TCP and ping threads share the one connection, so each write holds its lock.
			Monitor.Enter(_conn);
			try
			{
				OleDbCommand cmd = new OleDbCommand("Insert into [LogData] (source,facility,[level],message) values(@source,@facility,@level,@message)", _conn);
				
				cmd.Parameters.Add("@source", strIp);
				
				// 查找剩下的的字符中,有没有'>'号,
				string strLevel = null;

				// 如果有'>'号标识是符合syslog格式的日志
				for(int i=2; i<6 && i<strRecv.Length; i++ )
				{
					// The search covers indexes 2 to 5, so the priority has one to four
					// characters. For "<13>Test", '>' sits at index 3 and strLevel becomes "13",
					// which gives facility 13/8 = 1 and level 13%8 = 5.
					if( strRecv[i] == '>' )
					{
						// The priority is the digits between '<' and the first '>'.
						strLevel = strRecv.Substring(1, i-1);
						break;
					}
				}

				if( strLevel != null )
				{
					// Non-numeric text between the brackets makes int.Parse throw, so the message
					// goes to the event log and no row is inserted.
					int nLevel = int.Parse( strLevel );
					cmd.Parameters.Add("@facility", nLevel/8);
					cmd.Parameters.Add("@level", nLevel%8);
				}
				else
				{
					// Text with no '>' in that range is still stored, with -1 as both facility and
					// level.
					cmd.Parameters.Add("@facility", "-1");
					cmd.Parameters.Add("@level", "-1");
				}
				cmd.Parameters.Add("@message", strRecv);
				cmd.ExecuteNonQuery();
			}
			catch( Exception exp)
			{
				log.WriteEntry(exp.Message );
			}
			finally
			{
				Monitor.Exit(_conn);
			}
		}
	}
}
