using Xunit;

namespace IPMAN.Tests
{
	[Collection("site")]
	public class ToolTests
	{
		readonly SiteFixture site;
		public ToolTests(SiteFixture site) { this.site = site; }

		[Fact]
		public void SubnetCalculatorComputesAndListsSubnets()
		{
			Browser b = new Browser();
			b.Get("tools.aspx");
			b.Post("btnCompute", "txtIp", "127.11.3.77", "ddlNetMask", "24");
			Assert.Equal("127.11.3.0", b.Value("labStartIp"));
			Assert.Equal("127.11.3.255", b.Value("labEndIp"));
			Assert.Equal("256", b.Value("labIpNumber"));
			Assert.Equal("24", b.Options("ddlSubnetMask")[0]);
			Assert.Equal("31", b.Options("ddlSubnetMask")[7]);
			b.Post("btnGetSubnets", "ddlSubnetMask", "26");
			Assert.Equal("4", b.Value("labSubnetNumber"));
			Assert.Equal("64", b.Value("labIpNumberPerSubnet"));
			Assert.Contains("<td>3</td><td>127.11.3.192</td><td>127.11.3.255</td>", b.Html.Replace("\n", "").Replace("\t", ""));
			b.Post("ddlNetMask", "ddlNetMask", "25");
			Assert.Equal("127.11.3.127", b.Value("labEndIp"));
			b.Post("btnCompute", "txtIp", "127.11.3.999");
			Assert.Equal("", b.Value("labStartIp"));
			Assert.Empty(b.Options("ddlSubnetMask"));
		}

		[Fact]
		public void DnsLookupResolvesLocalhostAndPromptsWhenEmpty()
		{
			Browser b = new Browser();
			b.Get("dns.aspx");
			b.Post("btnResolve", "txtHost", "localhost");
			Assert.Contains(">127.0.0.1</a>", b.Html);
			b.Post("btnResolve", "txtHost", " ");
			Assert.Contains("Please input the IP Address or DNS to resolve.", b.Value("labDnsResolve"));
		}

		void Change(Browser b, string old, string next, string confirm)
		{
			b.Get("ChangePass.aspx");
			b.Post("btnChangePwd", "txtOldPwd", old, "txtNewPwd", next, "txtNewPwdConfirm", confirm);
		}

		[Fact]
		public void ChangePasswordRefusalsThenChangeForLogin()
		{
			Browser b = new Browser();
			Change(b, "wrong", "secret", "secret");
			Assert.Equal("Old Password not correct.", b.Value("output"));
			Change(b, "admin", "ab", "ab");
			Assert.Equal("Password Length Too Short(Should > 3).", b.Value("output"));
			Change(b, "admin", "secret", "secrets");
			Assert.Equal("Password doesn't match confirmation.", b.Value("output"));
			try
			{
				Change(b, "admin", "secret", "secret");
				Assert.Equal("Password Changed.", b.Value("output"));
				Assert.Equal(0, site.OpenDbFiles());
				Assert.DoesNotContain("txtOldPwd", b.Html);
				b.Login("admin");
				Assert.False(b.IsAdmin());
				b.Login("secret");
				Assert.True(b.IsAdmin());
			}
			finally
			{
				site.Exec("update admin set password=?", "21232F297A57A5A743894A0E4A801FC3");
			}
		}

		[Fact]
		public void SmallPagesLoadWithTheirContent()
		{
			Browser b = new Browser("zh-CN");
			Assert.Contains("您尚未以管理员身份登录", b.Get("authen_err.aspx"));
			site.Exec("insert into [group] (name,description) values(?,?)", "operators", "network operators");
			Assert.Contains("<td>operators</td><td>network operators</td>", b.Get("usergroup.aspx"));
			Assert.Contains("<span id=\"Title1_labTitle\">Title control test</span>", b.Get("test.aspx"));
			Assert.Contains("Contact", b.Get("/MyWeb/en/help-contact.aspx"));
		}
	}
}
