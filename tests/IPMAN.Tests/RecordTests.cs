/*
 * Web tests for the record page and the search page against the shared site. Addresses travel as
 * their integer value in the ip query and are shown dotted. An admin's update creates a record,
 * edits it and deletes it. Each step is checked in the ipinfo table, with OpenDbFiles at zero.
 * Without login, the buttons render disabled and a posted delete is refused. The search is tested
 * by word, by address and with empty input.
 */
extern alias web;
using Xunit;
using IpAddr = web::Obsaza.IpAddr;

namespace IPMAN.Tests
{
	[Collection("site")]
	public class RecordTests
	{
		readonly SiteFixture site;
		public RecordTests(SiteFixture site) { this.site = site; }

		[Fact]
		public void InsertUpdateAndDeleteOneRecordAsAdmin()
		{
			long ip = IpAddr.dotIp2intIp("127.10.0.1");
			Browser b = new Browser();
			b.Login();
			b.Get("ipinfo.aspx?ip=" + ip);
			Assert.Equal("127.10.0.1", b.Value("labIP"));
			Assert.Equal(0, site.OpenDbFiles());
			// No row exists for this address yet, so the row read afterwards comes from this
			// update.
			b.Post("btnUpdate", "ddlState", "1", "txtDns", "printer", "txtUser", "alice", "txtOS", "linux");
			Assert.Equal("alice", site.Scalar("select user from ipinfo where state=1 and dns=? and os=? and ip=?", "printer", "linux", ip));
			Assert.Equal(0, site.OpenDbFiles());
			b.Get("ipinfo.aspx?ip=" + ip);
			Assert.Equal("alice", b.Value("txtUser"));
			// txtDns is not posted this time, yet dns must still read printer afterwards.
			b.Post("btnUpdate", "ddlState", "2", "txtUser", "bob");
			Assert.Equal("bob", site.Scalar("select user from ipinfo where state=2 and dns=? and ip=?", "printer", ip));
			b.Post("btnDelete");
			Assert.Equal(0L, site.Scalar("select count(*) from ipinfo where ip=?", ip));
			// After the delete, the form shows empty text and state 0.
			Assert.Equal("", b.Value("txtUser"));
			Assert.Equal("0", b.Value("ddlState"));
			Assert.Equal(0, site.OpenDbFiles());
		}

		[Fact]
		public void RecordIsReadOnlyWithoutLogin()
		{
			long ip = IpAddr.dotIp2intIp("127.10.0.2");
			site.Exec("insert into ipinfo (ip,state,mac) values(?,?,?)", ip, 2, "00:11:22:33:44:55");
			Browser b = new Browser();
			b.Get("ipinfo.aspx?ip=" + ip);
			Assert.Equal("00:11:22:33:44:55", b.Value("txtMac"));
			Assert.Equal("2", b.Value("ddlState"));
			// Visitors see the record, but both buttons render disabled.
			Assert.Matches("<input[^>]*name=\"btnUpdate\"[^>]*disabled", b.Html);
			Assert.Matches("<input[^>]*name=\"btnDelete\"[^>]*disabled", b.Html);
			Browser admin = new Browser();
			admin.Login();
			admin.Get("ipinfo.aspx?ip=" + ip);
			// The visitor posts the admin's page without its login, so the server itself must
			// refuse, and the row must remain.
			Browser visitor = admin.WithoutLogin();
			visitor.Post("btnDelete");
			Assert.EndsWith("authen_err.aspx", visitor.Location);
			Assert.Equal(1L, site.Scalar("select count(*) from ipinfo where ip=?", ip));
		}

		[Fact]
		public void SearchByWordByAddressAndEmpty()
		{
			long ip = IpAddr.dotIp2intIp("127.10.0.3");
			site.Exec("insert into ipinfo (ip,state,dns,location) values(?,?,?,?)", ip, 1, "searched-host", "room 42b");
			Browser b = new Browser();
			b.Get("ip_search.aspx");
			// The upper-case 42B must find room 42b, and the result label must show the count 1 in
			// bold.
			b.Post("btnSearch", "txtContent", "42B");
			Assert.Contains("<a href='ipinfo.aspx?ip=" + ip + "'>127.10.0.3</a></td><td>Used</td><td>searched-host</td>", b.Html);
			Assert.Contains("<b>1</b>", b.Value("labResult"));
			b.Get("ip_search.aspx");
			b.Post("btnSearch", "txtContent", "127.10.0.3");
			Assert.Contains(">searched-host<", b.Html);
			b.Get("ip_search.aspx");
			b.Post("btnSearch", "txtContent", "127.10.0.4");
			// An address with no row must still be listed and linked, with state Idle.
			Assert.Contains(">127.10.0.4</a></td><td>Idle</td>", b.Html);
			// An empty search must show the prompt and render no resultGrid.
			b.Post("btnSearch", "txtContent", "");
			Assert.Contains("请输入要查询的关键词", b.Html);
			Assert.DoesNotContain("resultGrid", b.Html);
		}
	}
}
