/*
 * Drives the start page through a shared site. Without a licence, the page redirects to
 * Expire.html. Only the right password makes the session admin, and logout ends that. Each
 * language button sets the session language in which later pages render.
 */
using System.Net;
using Xunit;

namespace IPMAN.Tests
{
	[Collection("site")]
	public class IndexTests
	{
		readonly SiteFixture site;
		public IndexTests(SiteFixture site) { this.site = site; }

		[Fact]
		public void WithoutLicenceIndexSendsToExpire()
		{
			Browser b = new Browser();
			b.Get("index.aspx");
			Assert.Equal(HttpStatusCode.Found, b.Status);
			Assert.EndsWith("Expire.html", b.Location);
			Assert.Contains("licence", b.Get(b.Location));
		}

		[Fact]
		public void LoginWithRightPasswordOnlyAndLogout()
		{
			Browser b = new Browser();
			b.Login("wrong");
			Assert.False(b.IsAdmin());
			Assert.EndsWith("authen_err.aspx", b.Location);
			b.Login();
			// Once the login has answered, OpenDbFiles must report zero.
			Assert.Equal(0, site.OpenDbFiles());
			Assert.True(b.IsAdmin());
			// The behind query runs the logout handler for this same session.
			b.Get("index.aspx?behind=btnLogout_Click");
			Assert.False(b.IsAdmin());
		}

		[Fact]
		public void LanguageChoiceAndCookie()
		{
			Browser b = new Browser();
			b.Get("index.aspx?behind=btnChinse_Click");
			Assert.Equal("zh-CN", b.Get("index.aspx?session=language"));
			b.Get("index.aspx?behind=btnEnglish_Click");
			Assert.Equal("en-US", b.Get("index.aspx?session=language"));
			// A fresh browser that only states its language must still get each page's title in
			// that language.
			Assert.Contains("子网图", new Browser("zh-CN").Get("subnetmap.aspx"));
			Assert.Contains("Subnet Map", new Browser("en-US").Get("subnetmap.aspx"));
		}
	}
}
