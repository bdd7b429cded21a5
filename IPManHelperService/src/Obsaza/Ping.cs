/*
 * Sends ICMP echo requests over a raw socket to a list of IPv4 addresses and writes each reply's
 * time in milliseconds into the caller's response array. PingSubnet builds the list from a start
 * address and a count, while PingIpList takes a list as given. Both run a sender thread and a
 * receiver thread on one socket, guarded by a lock on that socket, and wait for both before
 * closing it. A request's sequence number is its index in the list, which matches each reply to
 * its slot. Slots with no reply keep what the caller stored there.
 */
namespace Obsaza
{
	using System;
	using System.Threading;
	using System.Net.Sockets;
	using System.Net;

	class Ping
	{
		const int SOCKET_ERROR= -1;

		// ICMP错误和查询报文类型
		const int ICMP_ECHO=8			;//回显请求

		protected int[] _responseArray;
		protected long[] _ipList;
		
		protected long _startIp = 0;		
		protected int _ipNumber = 0;		
		protected Socket socket = null;
		private EndPoint EndPointFrom = null;
		
		public Ping()
		{
			
		}
		
		public void PingSubnet( long startIp, int ipNumber, int[] responseArray  )
		{
			_startIp = startIp;
			_ipNumber = ipNumber;
			_responseArray = responseArray;
			_ipList = new long[ipNumber];
			
			for( int i = 0; i < ipNumber; i ++ )
			{
				_ipList[i] = startIp+i;
			}

			socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);

			// The socket is non-blocking, so ReceiveFrom throws when nothing is waiting, and the
			// receiver loop polls instead of waiting.
			socket.Blocking = false;

			socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout, 10);

			/* Get the endpoint */
			IPHostEntry iphostentFrom = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()); 
			IPEndPoint ipendpointFrom = new IPEndPoint(iphostentFrom.AddressList[0], 0);

			EndPointFrom = ipendpointFrom;
			// 发送和接收ICMP包
			Thread SendIcmpThread = new Thread ( new ThreadStart( SendIcmpSubnet ) );
			Thread RecvIcmpThread = new Thread ( new ThreadStart( RecvIcmpSubnet ) );
			RecvIcmpThread.Start();
			SendIcmpThread.Start();
			SendIcmpThread.Join();
			RecvIcmpThread.Join();

			socket.Close();
		}
		
		
		public void PingIpList( long[] ipList, int ipNumber, int[] responseArray )
		{
			_ipNumber = ipNumber;
			_ipList = ipList;
			_responseArray = responseArray;
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);

			socket.Blocking = false;

			socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout, 10);

			/* Get the endpoint */
			IPHostEntry iphostentFrom = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()); 
			IPEndPoint ipendpointFrom = new IPEndPoint(iphostentFrom.AddressList[0], 0);

			EndPointFrom = ipendpointFrom;
			// 发送和接收ICMP包
			Thread SendIcmpThread = new Thread ( new ThreadStart( SendIcmpSubnet ) );
			Thread RecvIcmpThread = new Thread ( new ThreadStart( RecvIcmpSubnet ) );

			RecvIcmpThread.Start();
			SendIcmpThread.Start();
			SendIcmpThread.Join();
			RecvIcmpThread.Join();

			socket.Close();
		}

		void  SendIcmpSubnet()
		{
			for( int i=0; i< _ipNumber; i ++ )
			{
				SendIcmpIp( _ipList[i], i );
			}
		}
		void RecvIcmpSubnet( )
		{
			int RespTime = -1;

			int StartT = 0;

			StartT = System.Environment.TickCount;

			// The receiver polls for 60 ms per address plus 100 ms, measured from its own start,
			// so 254 addresses give 254*60+100 = 15340 ms. The time stored for a host counts from
			// that start, not from when its own request was sent.
			int declTimeOut = _ipNumber*60+100;

			Byte []RecvBufTmp = new Byte[256];

			int RecvPacketLength = 0;

			int TimeVal = 0;

			while ( TimeVal < declTimeOut) 
			{
				Monitor.Enter(socket);
				try
				{
					RecvPacketLength = socket.ReceiveFrom(RecvBufTmp, 256, SocketFlags.None, ref EndPointFrom);
				}
				catch( Exception )
				{
					// Nothing arrived: the last reply must not be counted again.
					RecvPacketLength = 0;
				}
				finally
				{
					Monitor.Exit(socket);
				}

				if( RecvPacketLength != SOCKET_ERROR ) 
				{	//Check if TTL Expired
					// The offsets assume a 20-byte IP header before the ICMP message. Byte 20 is
					// the ICMP type, which is 0 for an echo reply. Bytes 24 and 25 hold the
					// identifier 45 as Serialize wrote it, low byte first on a little-endian host.
					// Replies to other pings carry another identifier and are ignored.
					if ( RecvPacketLength>0 && RecvBufTmp[20] == 0 
						&& RecvBufTmp[24] == 45 && RecvBufTmp[25] == 0) 
					{ 
						//Get the Response Time
						RespTime = System.Environment.TickCount - StartT; 
						//Check if this is the second request
						int No;
						// The sequence number is rebuilt in the byte order it was written in, so
						// No is the index the request was sent with.
						No = RecvBufTmp[27]*256 + RecvBufTmp[26];
						if( No < _ipNumber )
						{
							_responseArray[No] = RespTime;
						}
					}
				}
				TimeVal = System.Environment.TickCount - StartT;
			}
		} //end RecvIcmpSubnet


		private void SendIcmpIp( long ip, int nSequence )
		{
			IPEndPoint ipendpointTo = new IPEndPoint(IPAddress.Parse(IpAddr.intIp2dotIp(ip)), 0);
			EndPoint EndPointTo = ipendpointTo;
			int PacketSize = 0;
			
			IcmpPacket icmpPacket = new IcmpPacket();
			icmpPacket.Type	= ICMP_ECHO;		//8 Echo Request
			icmpPacket.SubCode = 0;
			icmpPacket.CheckSum	= UInt16.Parse("0");

			icmpPacket.Identifier = UInt16.Parse("45");
			icmpPacket.SequenceNumber =	(ushort)nSequence;	//Give unique seq no to this request
	    
			int PingData = 32;		// 32 bytes of ping data
			icmpPacket.Data = new Byte[PingData];

			//Initialise the Packet data

			for(int i=0; i < PingData; i++)
				icmpPacket.Data[i] = (byte)'#';

			/* Packet size is the ping data and the size of the structure */
			PacketSize = PingData + 8;
			
			byte[] blank_buff= new byte [PacketSize];
			
			Int32 ret = 0;
			
			//Serialize the packet
			ret = Serialize(icmpPacket, blank_buff, PacketSize, PingData);
			
			//make sure we didn't flush out anything
			if (ret == SOCKET_ERROR )
				return ;			
					
			//convert the packetsize to double
			double doubleLength = Convert.ToDouble(ret);

			//calculate checksume based on 16 bit double word
			double calcChecksum = Math.Ceiling(doubleLength/2);

			//change back to 32 bit for checksum
			int intLength = Convert.ToInt32(calcChecksum);

			//initializer ushort checksum buffer
			ushort[] checksumBuffer = new ushort[intLength];
    
			//now let's fill 'er up
			int index = 0;
    
			// The 40-byte packet is an 8-byte header plus 32 bytes of '#'. It is serialized once
			// with checksum 0, read back as ceil(40/2) = 20 16-bit words, and serialized again
			// with the result. Reading and writing in the same host byte order works because the
			// one's-complement sum gives the same bytes either way.
			for(int i=0; i < intLength; i++)
			{
				checksumBuffer[i] = BitConverter.ToUInt16(blank_buff, index);
				index += 2;
			}
    
			ushort checksum = Ping.checksum(checksumBuffer, intLength);

			//reset the checksum back into the serialized packet
			icmpPacket.CheckSum = checksum;

			byte[] icmpPkt = new Byte [PacketSize];
			ret = Serialize( icmpPacket, icmpPkt, PacketSize, PingData ); 
			if (ret == -1) 
			{
				return; 
			} 

			Monitor.Enter(socket);
			try 
			{
				socket.SendTo(icmpPkt, PacketSize,SocketFlags.None, EndPointTo );
			}
			catch( Exception )
			{
			}
			finally
			{
				Monitor.Exit(socket);
			}
		}
		
		/// <summary>
		/// Writes type, code, checksum, identifier and sequence number, then PingData bytes of
		/// data. With 16-bit checksum, identifier and sequence fields the header is 1+1+2+2+2 = 8
		/// bytes. Returns PacketSize when the buffer is filled exactly, otherwise -1.
		/// </summary>
		public static int Serialize(          
			IcmpPacket packet,
			Byte []      Buffer,
			int PacketSize,
			int PingData
			)
		{
			int retvalue=0;
			int Offset=0;

			byte []type_buf = new byte[1];
			type_buf[0] = packet.Type;

			byte []code_buf = new byte[1];
			code_buf[0] = packet.SubCode;

			byte []cksum_buf = BitConverter.GetBytes(packet.CheckSum);

			byte []id_buf = BitConverter.GetBytes(packet.Identifier);

			byte []seq_buf = BitConverter.GetBytes(packet.SequenceNumber);

			Array.Copy(type_buf, 0, Buffer, Offset, type_buf.Length);
			Offset += type_buf.Length;
		
			Array.Copy(code_buf, 0, Buffer, Offset, code_buf.Length);
			Offset += code_buf.Length;
			
			Array.Copy(cksum_buf, 0, Buffer, Offset, cksum_buf.Length);
			Offset += cksum_buf.Length;
			
			Array.Copy(id_buf, 0, Buffer, Offset, id_buf.Length);
			Offset += id_buf.Length;
		
			Array.Copy(seq_buf, 0, Buffer, Offset, seq_buf.Length);
			Offset += seq_buf.Length;
			
			//Copy the Data
			Array.Copy(packet.Data, 0,Buffer, Offset, PingData);
			Offset += PingData;

			if(Offset != PacketSize)
			{
				retvalue = -1;
				return retvalue;
			}
			else 
				retvalue = Offset;

			return retvalue;
		}
	
		//checksum - calculates IP checksum of supplied buffer
		public static ushort checksum(ushort[] buffer, int size)
		{	
			int cksum = 0;
			int counter;
	
			counter = 0;
    
			//create 32 bit checksum
			while(size > 0)
			{
				cksum += System.Convert.ToInt32(buffer[counter]);
				counter += 1;
				size -= 1;
			}

			// Carries above bit 15 are folded back in twice, then the sum is inverted. A total of
			// 0x1FFFE folds to 0x1 + 0xFFFE = 0xFFFF, the second fold adds nothing, and the
			// inversion gives 0x0000.
			cksum = (cksum >> 16) + (cksum & 0xffff);
			cksum += (cksum >>16);
			return (ushort)(~cksum);
		}
	}//end Ping
}
