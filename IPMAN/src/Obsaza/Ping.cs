/*
 * Pings many IPv4 addresses at once over one raw ICMP socket. For each address it reports the
 * milliseconds from the start of listening until its echo reply arrived. PingSubnet or PingIpList
 * store the targets, the count and the caller's response array in fields, start a receiver thread
 * and a sender thread that share them, join both and close the socket. The sender uses each
 * address's list index as the sequence number. The receiver listens for 60 ms per address plus 100
 * ms and writes the time at the index read back from each reply. Entries with no reply keep the
 * caller's value.
 */
namespace Obsaza
{
	using System;
	using System.Net.Sockets;
	
	/// <summary>
	/// Ping Class.
	/// </summary>
	internal class Ping
	{
		// const varieties ------------------------------------------------
		private const int SOCKET_ERROR = -1;
		/// <summary>
		/// ICMP type for an echo request; replies are recognised by type 0.
		/// </summary>
		private const int ICMP_ECHO = 8;

		// variables -----------------------------------------------------
		protected int[] _responseArray;    // return value, the response time array
		/// <summary>
		/// Targets indexed by sequence number; _responseArray uses the same index.
		/// </summary>
		protected long[] _ipList;
		protected long _startIp = 0;
		protected int _ipNumber = 0;
		protected Socket socket = null;
		/// <summary>
		/// Starts as the host's first address; ReceiveFrom overwrites it with each reply's sender.
		/// </summary>
		private System.Net.EndPoint EndPointFrom = null;

		//consturctors------------------------------------------------------
		public Ping()
		{
		}

		/// <summary>
		/// Ping the subnets.
		/// </summary>
		/// <param name="startIp">The subnets' startIp</param>
		/// <param name="ipNumber">The subnets' number of ip</param>
		/// <param name="responseArray">The return array.</param>
		public void PingSubnet(long startIp, int ipNumber, int[] responseArray)
		{
			_startIp = startIp;
			_ipNumber = ipNumber;
			_responseArray = responseArray;
			// Consecutive addresses: startIp 100 and ipNumber 3 give 100, 101 and 102.
			_ipList = new long[ipNumber];
			for (int i = 0; i < ipNumber; i++)
			{
				_ipList[i] = startIp + i;
			}

			socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Raw, System.Net.Sockets.ProtocolType.Icmp);
			// 10 ms timeouts keep each locked send or receive short, so the two threads can take
			// turns on the shared socket. A timed-out receive throws and counts as no data.
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10); 
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 10); 

			System.Net.IPHostEntry serverHost = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
			System.Net.IPEndPoint iep = new System.Net.IPEndPoint(serverHost.AddressList[0], 0);
			EndPointFrom = iep;
	
			System.Threading.Thread threadRecive = new System.Threading.Thread(new System.Threading.ThreadStart(this.RecvIcmpSubnet));
			System.Threading.Thread threadSend = new System.Threading.Thread(new System.Threading.ThreadStart(this.SendIcmpSubnet));
			// The receiver starts first so it is already listening when the first request goes
			// out.
			threadRecive.Start();
			threadSend.Start();
			threadSend.Join();
			threadRecive.Join();
			socket.Close();
		}

		/// <summary>
		/// Ping the ip list.
		/// </summary>
		/// <param name="ipList">The ip list array</param>
		/// <param name="ipNumber">The ip number</param>
		/// <param name="responseArray">The return array.</param>
		public void PingIpList(long[] ipList, int ipNumber, int[] responseArray)
		{
			// Only the first ipNumber entries of ipList are pinged; responseArray must hold at
			// least that many entries.
			_ipNumber = ipNumber;
			_ipList = ipList;
			_responseArray = responseArray;

			socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Raw, System.Net.Sockets.ProtocolType.Icmp);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10); 
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 10); 
			System.Net.IPHostEntry serverHost = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
			System.Net.IPEndPoint iep = new System.Net.IPEndPoint(serverHost.AddressList[0], 0);
			EndPointFrom = iep;
	
			System.Threading.Thread threadSend = new System.Threading.Thread(new System.Threading.ThreadStart(this.SendIcmpSubnet));
			System.Threading.Thread threadRecive = new System.Threading.Thread(new System.Threading.ThreadStart(this.RecvIcmpSubnet));
			threadRecive.Start();
			threadSend.Start();
			threadSend.Join();
			threadRecive.Join();
			socket.Close();
		}

		/// <summary>
		/// Sends an echo request to every address in the list.
		/// </summary>
		private void SendIcmpSubnet()
		{
			for (int i=0; i<_ipNumber; i++)
			{
				SendIcmpIp(_ipList[i], i);
			}			
		}

		/// <summary>
		/// Receive the responses.
		/// </summary>
		private void RecvIcmpSubnet()
		{
			int recieveStartTime = 0;
			int recieveTime = -1;
			// Listening window in ms: 254 addresses give 254*60+100 = 15340.
			int endTime = _ipNumber * 60 + 100;
			
			recieveStartTime = Environment.TickCount;
			byte[] ReceiveBuffer = new byte[256];

			int nBytes = 0;

			int elapsedTime = 0;
			while (elapsedTime < endTime)
			{
				try
				{

					// The lock keeps a receive from overlapping a send on the same socket.
					lock (socket)
					{
						nBytes = socket.ReceiveFrom(ReceiveBuffer, 256, 0, ref EndPointFrom);
					}
				}
				catch (Exception)
				{
					nBytes = 0;
				}
				
				if (nBytes != SOCKET_ERROR && nBytes > 0)
				{
					// Raw ICMP reads include the IP header (20 bytes without options), so offset
					// 20 is the ICMP type and 24-25 hold identifier 45, written low byte first.
					if (ReceiveBuffer[20] == 0x00 && ReceiveBuffer[24] == 0x2d && ReceiveBuffer[25] == 0x00)
					{
						recieveTime = Environment.TickCount - recieveStartTime;
						// Rebuilds the sequence number low byte first, matching how Serialize
						// wrote it: byte 26 = 5 and byte 27 = 1 give index 261.
						int nIndex = ReceiveBuffer[27] * 256 + ReceiveBuffer[26];
						// Replies whose index falls outside the list are ignored.
						if (nIndex  < _ipNumber)
						{
							_responseArray[nIndex] = recieveTime;
						}
					}
				}
				// Elapsed time is checked on every pass, so the loop ends once the window passes
				// even while receives keep timing out.
				elapsedTime = Environment.TickCount - recieveStartTime;
			}
		}

		/// <summary>
		/// Send ICMP Request.
		/// </summary>
		/// <param name="ip">Ip.</param>
		/// <param name="nSequence">Message Sequence.</param>
		private void SendIcmpIp(long ip, int nSequence)
		{
			System.Net.EndPoint RemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Obsaza.IpAddr.intIp2dotIp(ip)), 0);
			int nPacketSize = 0;

			IcmpPacket packet = new IcmpPacket();
			packet.Type = ICMP_ECHO;
			packet.SubCode = 0;
			packet.CheckSum = UInt16.Parse("0");
			packet.Identifier = UInt16.Parse("45");   
			// The sequence number carries the list index so the receiver can find the slot; the
			// cast wraps indexes above 65535.
			packet.SequenceNumber = (ushort)nSequence;
			int PingData = 32;
			packet.Data = new byte[PingData];
			for (int i = 0; i < PingData; i++)
			{
				packet.Data[i] = (byte)'#';
			}

			// 8 header bytes plus 32 data bytes give 40.
			nPacketSize = PingData + 8;
			byte[] icmp_pkt_buffer = new byte[nPacketSize];
			Int32 Index = 0;

			// First serialised with a zero checksum field, because the checksum is computed over
			// the whole message.
			Index = Serialize(packet, icmp_pkt_buffer, nPacketSize, PingData);

			if (Index == -1)
			{
				return;
			}

			double double_length = Convert.ToDouble(Index);
			double dtemp = Math.Ceiling(double_length / 2);
			// Number of 16-bit words: 40 bytes give 20.
			int cksum_buffer_length = Convert.ToInt32(dtemp);

			UInt16[] cksum_buffer = new UInt16[cksum_buffer_length];

			int icmp_header_buffer_index = 0;
			for (int i = 0; i < cksum_buffer_length; i++) 
			{
				cksum_buffer[i] = BitConverter.ToUInt16(icmp_pkt_buffer, icmp_header_buffer_index);
				icmp_header_buffer_index += 2;
			}
			// Words are read and the checksum written back in host order; a one's-complement sum
			// yields the same bytes either way.
			UInt16 u_cksum = checksum(cksum_buffer, cksum_buffer_length);

			packet.CheckSum = u_cksum;

			Byte[] sendbuf = new Byte[nPacketSize];
			// Serialised again, now with the checksum, into the send buffer.
			Index = Serialize(packet, sendbuf, nPacketSize, PingData);
			if (Index == -1)
			{	
				return;
			}

			// A failed send is dropped, so that address simply gets no reply.
			lock (socket)
			{
				try
				{
					socket.SendTo(sendbuf, nPacketSize, 0, RemoteEndPoint);
				}
				catch (Exception)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Writes type, code, checksum, identifier and sequence (8 bytes, with multi-byte fields in
		/// BitConverter's host order), then PingData data bytes. It returns the byte count, or -1
		/// when that differs from PacketSize.
		/// </summary>
		public static int Serialize(IcmpPacket packet, byte[] Buffer, int PacketSize, int PingData) 
		{
			int cbReturn = 0; 

			// serialize the struct into the array 
			int Index = 0; 

			byte[] b_type = new byte[1]{ packet.Type }; 
			byte[] b_code = new byte[1] { packet.SubCode }; 
			byte[] b_cksum = BitConverter.GetBytes(packet.CheckSum); 
			byte[] b_id = BitConverter.GetBytes(packet.Identifier); 
			byte[] b_seq = BitConverter.GetBytes(packet.SequenceNumber); 

			Array.Copy(b_type, 0, Buffer, Index, b_type.Length); 
			Index += b_type.Length; 

			Array.Copy(b_code, 0, Buffer, Index, b_code.Length); 
			Index += b_code.Length; 

			Array.Copy(b_cksum, 0, Buffer, Index, b_cksum.Length); 
			Index += b_cksum.Length; 

			Array.Copy(b_id, 0, Buffer, Index, b_id.Length); 
			Index += b_id.Length; 

			Array.Copy(b_seq, 0, Buffer, Index, b_seq.Length); 
			Index += b_seq.Length; 

			Array.Copy(packet.Data, 0, Buffer, Index, PingData); 
			Index += PingData; 

			if (Index != PacketSize) 
			{ 
				cbReturn = -1; 
				return cbReturn; 
			} 
			cbReturn = Index; 
			return cbReturn; 
		}

		/// <summary>
		/// Adds size 16-bit words into an int, folds the carries above bit 15 back in twice, and
		/// returns the complement. For example, words summing to 0x1FFFE fold to 0xFFFF and yield
		/// 0.
		/// </summary>
		public static UInt16 checksum(UInt16[] buffer,int size)
		{
			int cksum = 0;
			int counter = 0;
			while (size > 0)
			{
				cksum += Convert.ToInt32(buffer[counter]);
				counter +=1;
				size --;
			}
			cksum = (cksum >> 16) + (cksum & 0xffff);
			cksum += (cksum >>16);

			return (UInt16)(~cksum);
		}
	}

}
