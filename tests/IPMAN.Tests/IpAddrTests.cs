/*
 * Unit tests for IpAddr, reached through the web alias. They pin both conversions, the mask and
 * block bounds for prefix lengths 24, 32 and 0, and strict validation.
 */
extern alias web;
using Xunit;
using IpAddr = web::Obsaza.IpAddr;

namespace IPMAN.Tests
{
	public class IpAddrTests
	{
		[Fact]
		public void ConvertsBothWays()
		{
			Assert.Equal(3232235777L, IpAddr.dotIp2intIp("192.168.1.1"));
			// Surrounding spaces are trimmed, and the top address gives 4294967295, which needs
			// the long type.
			Assert.Equal(4294967295L, IpAddr.dotIp2intIp(" 255.255.255.255 "));
			Assert.Equal("192.168.1.1", IpAddr.intIp2dotIp(3232235777L));
			Assert.Equal("0.0.0.0", IpAddr.intIp2dotIp(0));
		}

		[Theory]
		[InlineData(24, "255.255.255.0", "10.1.2.0", "10.1.2.255")]
		[InlineData(32, "255.255.255.255", "10.1.2.130", "10.1.2.130")]
		[InlineData(0, "0.0.0.0", "0.0.0.0", "255.255.255.255")]
		public void MaskStartAndEnd(int mask, string dotMask, string start, string end)
		{
			long ip = IpAddr.dotIp2intIp("10.1.2.130");
			Assert.Equal(dotMask, IpAddr.intIp2dotIp(IpAddr.mask2IntIp(mask)));
			Assert.Equal(start, IpAddr.intIp2dotIp(IpAddr.getStartIntIp(ip, mask)));
			Assert.Equal(end, IpAddr.intIp2dotIp(IpAddr.getEndIntIp(ip, mask)));
		}

		[Fact]
		public void ValidatesDottedText()
		{
			Assert.True(IpAddr.IsValidDotIp("127.0.0.1"));
			// Each case breaks a different rule: empty input, part count, range, letters, an empty
			// part, a sign, a name, or null.
			foreach(string text in new[] { "", "127.0.0", "127.0.0.1.1", "127.0.0.256", "127.0.0.a", "127..0.1", "+1.0.0.1", "hostname", null })
				Assert.False(IpAddr.IsValidDotIp(text));
		}
	}
}
