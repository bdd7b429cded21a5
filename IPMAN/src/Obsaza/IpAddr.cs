/*
 * Converts IPv4 addresses between dotted text and their unsigned 32-bit value. It also derives the
 * mask of a prefix length and the first and last address of the block that holds a given address.
 * IsValidDotIp applies a strict check to dotted text.
 */
using System;

namespace Obsaza
{
	/// <summary>
	/// IPv4 地址换算：地址为其无符号 32 位值（存于 long），掩码为前缀长度。
	/// </summary>
	public class IpAddr
	{
		// "192.168.1.1" -> 3232235777
		public static long dotIp2intIp(string dotIp)
		{
			string[] parts = dotIp.Trim().Split('.');
			long ip = 0;
			for(int i=0;i<4;i++)
				ip = ip*256 + long.Parse(parts[i]);
			return ip;
		}

		// 3232235777 -> "192.168.1.1"
		public static string intIp2dotIp(long ip)
		{
			return ((ip>>24)&255) + "." + ((ip>>16)&255) + "." + ((ip>>8)&255) + "." + (ip&255);
		}

		// 24 -> 4294967040 (255.255.255.0)
		public static long mask2IntIp(int mask)
		{
			// Shifting the all-ones value left and keeping only the low 32 bits makes mask 0 give
			// 0 and mask 32 give 4294967295.
			return (0xFFFFFFFFL << (32-mask)) & 0xFFFFFFFFL;
		}

		public static long getStartIntIp(long ip, int mask)
		{
			return ip & mask2IntIp(mask);
		}

		public static long getEndIntIp(long ip, int mask)
		{
			return getStartIntIp(ip,mask) | (~mask2IntIp(mask) & 0xFFFFFFFFL);
		}

		public static bool IsValidDotIp(string dotIp)
		{
			if(dotIp == null)	return false;
			string[] parts = dotIp.Split('.');
			if(parts.Length != 4)	return false;
			foreach(string part in parts)
			{
				int n;
				// NumberStyles.None refuses signs and spaces, so "+1" fails here.
				if(part.Length == 0 || part.Length > 3 || !int.TryParse(part, System.Globalization.NumberStyles.None, null, out n) || n > 255)
					return false;
			}
			return true;
		}
	}
}
