/*
 * Web tests for the monitor list and the syslog page against the shared site. Rows are seeded
 * straight into the IpMonitor and LogData tables, and the tests then check what each page renders.
 * Admin controls must appear only after login, and a posted admin action from a browser without
 * login must be refused. Each post's effect is checked in the database. Adds, deletes and resets
 * must leave OpenDbFiles at zero. Syslog rows are dated relative to local now, which lets the
 * tests check newest-first order, combined filters and clearing by age.
 */
extern alias web;
using System.Text.RegularExpressions;
using Xunit;
using IpAddr = web::Obsaza.IpAddr;

namespace IPMAN.Tests
{
	[Collection("site")]
	public class MonitorSyslogTests
	{
		readonly SiteFixture site;
		public MonitorSyslogTests(SiteFixture site) { this.site = site; }

		[Fact]
		public void MonitorListWithoutLoginHasNoAdminParts()
		{
			site.Exec("insert into IpMonitor (ip,description,state,pingcount,responsecount) values(?,?,?,?,?)", IpAddr.dotIp2intIp("127.12.0.9"), "watched", 1, 4, 3);
			Browser b = new Browser();
			b.Get("ipmonitor.aspx");
			// State 1 must render as a black square, with pingcount and then responsecount.
			Assert.Contains("<td><font color=black>■</font></td><td>127.12.0.9</td><td>watched</td><td>4</td><td>3</td>", b.Html);
			Assert.DoesNotContain("tableAddIp", b.Html);
			Assert.DoesNotContain("btnReset", b.Html);
			Assert.DoesNotContain("value=\"Delete\"", b.Html);
			Browser admin = new Browser();
			admin.Login();
			admin.Get("ipmonitor.aspx");
			// The visitor posts the admin's page without its login, so the reset must go to
			// authen_err.aspx and the counts must stay as inserted.
			Browser visitor = admin.WithoutLogin();
			visitor.Post("btnReset");
			Assert.EndsWith("authen_err.aspx", visitor.Location);
			Assert.Equal(1L, site.Scalar("select count(*) from IpMonitor where pingcount=4 and description=?", "watched"));
		}

		[Fact]
		public void AdminAddsDeletesAndResetsMonitoredAddresses()
		{
			// A browser that runs scripts gets the validators' client script: Delete must post with the add form empty.
			Browser b = new Browser(userAgent: "Mozilla/5.0 (X11; Linux x86_64; rv:128.0) Gecko/20100101 Firefox/128.0");
			b.Login();
			b.Get("ipmonitor.aspx");
			b.Post("btnAdd", "txtIp", "127.12.0.1", "txtDescription", "first");
			b.Post("btnAdd", "txtIp", "127.12.0.2", "txtDescription", "second");
			Assert.Equal(1L, site.Scalar("select count(*) from IpMonitor where description=? and ip=?", "first", IpAddr.dotIp2intIp("127.12.0.1")));
			Assert.Equal(0, site.OpenDbFiles());
			string delete = Regex.Match(b.Html, "<td>127.12.0.1</td>.*?name=\"([^\"]*)\" value=\"Delete\"", RegexOptions.Singleline).Groups[1].Value;
			Assert.Matches("<input[^>]*name=\"btnAdd\"[^>]*onclick=\"WebForm_DoPostback", b.Html);
			// Delete carries no onclick, so its post is not held back by the empty add fields.
			Assert.DoesNotMatch("<input[^>]*value=\"Delete\"[^>]*onclick", b.Html);
			b.Post(delete);
			Assert.Equal(0L, site.Scalar("select count(*) from IpMonitor where description=?", "first"));
			Assert.Contains("<td>127.12.0.2</td>", b.Html);
			Assert.Equal(0, site.OpenDbFiles());
			// Sets every counter on the remaining row, so that the reset has each of them to
			// clear.
			site.Exec("update IpMonitor set state=1,pingcount=7,responsecount=5,lastresponse=datetime('now') where description=?", "second");
			b.Post("btnReset");
			Assert.Equal(1L, site.Scalar("select count(*) from IpMonitor where state=0 and pingcount=0 and responsecount=0 and lastresponse is null and description=?", "second"));
			Assert.Equal(0, site.OpenDbFiles());
		}

		void Log(string ago, string source, int facility, int level, string message)
		{
			// ago is an SQLite date modifier such as "-2 hours", so recvtime lands that far before
			// local now.
			site.Exec("insert into LogData (recvtime,source,facility,level,message) values(datetime('now','localtime',?),?,?,?,?)",
				ago, source, facility, level, message);
		}

		/// <summary>
		/// Requires the given messages to appear in the given order. Of alpha, beta and gamma,
		/// exactly those given must appear; for example, Order(b, "alpha", "gamma") also needs beta
		/// to be absent. Matching on &gt;message&lt; avoids hits inside other text.
		/// </summary>
		void Order(Browser b, params string[] messages)
		{
			for(int i = 1; i < messages.Length; i++)
				Assert.True(b.Html.IndexOf(">" + messages[i - 1] + "<") < b.Html.IndexOf(">" + messages[i] + "<"), messages[i - 1] + " before " + messages[i]);
			foreach(string message in new[] { "alpha", "beta", "gamma" })
				Assert.Equal(System.Array.IndexOf(messages, message) >= 0, b.Html.Contains(">" + message + "<"));
		}

		[Fact]
		public void SyslogNewestFirstAndFilteredBySourceFacilityAndLevel()
		{
			Log("-1 hours", "127.13.0.1", 1, 6, "alpha");
			Log("-2 hours", "127.13.0.2", 4, 3, "beta");
			Log("-3 hours", "127.13.0.1", 4, 6, "gamma");
			Browser b = new Browser();
			b.Get("syslog.aspx");
			// Newest first: alpha, an hour old, leads, and gamma, three hours old, comes last.
			Order(b, "alpha", "beta", "gamma");
			// Facility 1 must show as User and level 6 as Informational.
			Assert.Contains("<td>127.13.0.1</td><td>User</td><td>Informational</td><td>alpha</td>", b.Html);
			Assert.Contains("127.13.0.2", b.Options("ddlSource"));
			Assert.Equal("ALL", b.Options("ddlSource")[0]);
			b.Post("btnFilter", "ddlSource", "127.13.0.1");
			Order(b, "alpha", "gamma");
			// Facility 4 with source ALL keeps only beta and gamma.
			b.Post("btnFilter", "ddlSource", "ALL", "ddlFacility", "4");
			Order(b, "beta", "gamma");
			// Facility -1 lifts that filter, so level 6 alone leaves alpha and gamma.
			b.Post("btnFilter", "ddlFacility", "-1", "ddlLevel", "6");
			Order(b, "alpha", "gamma");
			b.Post("btnFilter", "ddlSource", "127.13.0.1", "ddlFacility", "4", "ddlLevel", "-1");
			Order(b, "gamma");
		}

		[Fact]
		public void ClearingRemovesOnlyOlderMessagesAndOnlyForTheAdmin()
		{
			// The 10-day-old row falls past the 7-day cut, and the 1-day-old row does not.
			Log("-10 days", "127.13.0.3", 0, 0, "old message");
			Log("-1 days", "127.13.0.3", 0, 0, "recent message");
			Browser b = new Browser();
			b.Get("syslog.aspx");
			Assert.DoesNotContain("btnClearData", b.Html);
			b.Login();
			b.Get("syslog.aspx");
			// After the clear, the database must have lost only the old row, and the page must
			// already leave it out.
			b.Post("btnClearData", "ddlDay", "7");
			Assert.Equal(0L, site.Scalar("select count(*) from LogData where message=?", "old message"));
			Assert.Equal(1L, site.Scalar("select count(*) from LogData where message=?", "recent message"));
			Assert.DoesNotContain("old message", b.Html);
		}
	}
}
