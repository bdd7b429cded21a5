/*
 * Holds the header fields and optional payload of one ICMP message as public fields, with Data
 * starting out null.
 */
using System;

namespace Obsaza
{
	/// <summary>
	/// IcmpPacket 的摘要说明。
	/// </summary>
    
	public class IcmpPacket
	{
		public byte Type;
		public byte SubCode;
		public ushort CheckSum;
		public ushort Identifier;
		public ushort SequenceNumber;
		public byte[] Data;

        public IcmpPacket()
		{
			Data = null;
		}
	}
}
