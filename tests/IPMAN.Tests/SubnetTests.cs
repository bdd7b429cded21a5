extern alias web;
using System;
using System.Net;
using Xunit;
using IpAddr = web::Obsaza.IpAddr;

namespace IPMAN.Tests
{
	[Collection("site")]
	public class SubnetTests
	{
		readonly SiteFixture site;
		public SubnetTests(SiteFixture site) { this.site = site; }

		long Subnet(long pid, string start, string end, int mask, string description)
		{
			return Convert.ToInt64(site.Scalar("insert into subnet (pid,startip,endip,issubnet,mask,description) values(?,?,?,?,?,?); select last_insert_rowid()",
				pid, IpAddr.dotIp2intIp(start), IpAddr.dotIp2intIp(end), 1, mask, description));
		}

		static Browser Admin()
		{
			Browser b = new Browser();
			b.Login();
			return b;
		}

		static Browser Edit(long id)
		{
			Browser b = Admin();
			b.Get("subnet_edit.aspx?id=" + id);
			return b;
		}

		[Fact]
		public void TreeListsNetworksRecursivelyBehindLicenceAndRefusesWithout()
		{
			long root = Subnet(0, "127.2.0.0", "127.2.0.255", 24, "tree root");
			long child = Subnet(root, "127.2.0.0", "127.2.0.127", 25, "tree child");
			long grandchild = Subnet(child, "127.2.0.0", "127.2.0.63", 26, "tree grandchild");
			Browser b = new Browser();
			string tree = b.Get("IP.aspx?behind=Page_Load");
			Assert.Contains("href=\"subnetmap.aspx\" target=\"right\"", tree);
			Assert.Contains("href=\"AddRootSubnet.aspx\" target=\"right\"", tree);
			Assert.Contains("href=\"subnet.aspx?id=" + root + "\" target=\"right\">127.2.0.0(tree root)", tree);
			int at = tree.IndexOf("subnet.aspx?id=" + child + "\"");
			Assert.True(at > tree.IndexOf("subnet.aspx?id=" + root + "\"") && tree.IndexOf("subnet.aspx?id=" + grandchild + "\"") > at);
			Assert.Contains("<details", tree);
			b.Get("IP.aspx");
			Assert.Equal(HttpStatusCode.InternalServerError, b.Status);
			Assert.Contains("license", b.Html);
		}

		[Fact]
		public void MapIndentsEachSubnetUnderItsParent()
		{
			long root = Subnet(0, "127.3.0.0", "127.3.0.255", 24, "map root");
			Subnet(root, "127.3.0.128", "127.3.0.255", 25, "map child");
			string map = new Browser().Get("subnetmap.aspx");
			Assert.Contains(">127.3.0.0~127.3.0.255</a></td><td>map root", map);
			Assert.Matches("<tr><td>(&nbsp;){8}<a href=subnet.aspx\\?id=\\d+ >127.3.0.128~127.3.0.255</a></td><td>map child", map);
		}

		[Fact]
		public void AddRootNetworkCorrectsItsStartAndRefusesZeroAddresses()
		{
			Browser b = Admin();
			b.Get("AddRootSubnet.aspx");
			b.Post("btnAddRootSubnet", "txtStartIp", "127.4.0.9");
			Assert.Contains("IP地址个数不能为0", b.Value("output"));
			b.Post("btnComputeEndIp", "txtStartIp", "127.4.0.9", "ddlMask", "24", "txtDescription", "added root");
			Assert.Equal("127.4.0.0", b.Value("txtStartIp"));
			Assert.Equal("127.4.0.255", b.Value("labEndIp"));
			Assert.Equal("256", b.Value("labIpNum"));
			b.Post("btnAddRootSubnet");
			Assert.Equal("127.4.0.255", b.Value("labEndIp1"));
			b.Post("btnConfirm");
			Assert.Contains("labAddOver", b.Html);
			Assert.Equal(1L, site.Scalar("select count(*) from subnet where pid=0 and mask=24 and description=? and startip=?", "added root", IpAddr.dotIp2intIp("127.4.0.0")));
			Assert.Contains("127.4.0.0~127.4.0.255", b.Get("subnetmap.aspx"));
		}

		[Fact]
		public void AdminPagesSendVisitorsToAuthenticationError()
		{
			Browser b = new Browser();
			foreach(string page in new[] { "AddRootSubnet.aspx", "subnet_edit.aspx?id=1" })
			{
				b.Get(page);
				Assert.Equal(HttpStatusCode.Found, b.Status);
				Assert.EndsWith("authen_err.aspx", b.Location);
			}
			long id = Subnet(0, "127.14.0.0", "127.14.0.255", 24, "kept");
			Browser visitor = Edit(id).WithoutLogin();
			visitor.Post("btnUpdate", "txtDescription", "changed");
			Assert.EndsWith("authen_err.aspx", visitor.Location);
			Assert.Equal("kept", site.Scalar("select description from subnet where id=?", id));
		}

		[Fact]
		public void ViewSubnetInItsThreeModesAndPages()
		{
			long id = Subnet(0, "127.5.0.0", "127.5.0.127", 25, "viewed");
			site.Exec("insert into ipinfo (ip,state,dns) values(?,?,?),(?,?,?)", IpAddr.dotIp2intIp("127.5.0.1"), 1, "host-a", IpAddr.dotIp2intIp("127.5.0.70"), 2, "host-b");
			Browser b = new Browser();
			b.Get("subnet.aspx?id=" + id);
			Assert.Equal("128", b.Value("labIpNumber"));
			Assert.Equal("255.255.255.128", b.Value("labMask"));
			Assert.DoesNotContain("lnkbtnEditSubnet", b.Html);
			Assert.Equal(new[] { "0", "1" }, b.Options("ddlPage"));
			Assert.Contains("<a href=ipinfo.aspx?ip=" + IpAddr.dotIp2intIp("127.5.0.1") + ">127.5.0.1</a></td><td>Used</td><td>host-a", b.Html);
			Assert.DoesNotContain(">127.5.0.64<", b.Html);
			b.Post("ddlPage", "ddlPage", "1");
			Assert.Contains(">127.5.0.70</a></td><td>Reserved</td><td>host-b", b.Html);
			Assert.DoesNotContain(">127.5.0.1<", b.Html);
			b.Post("ddlToDisplay", "ddlToDisplay", "1");
			Assert.Contains(">127.5.0.1<", b.Html);
			Assert.Contains(">127.5.0.70<", b.Html);
			Assert.DoesNotContain(">127.5.0.2<", b.Html);
			b.Post("ddlToDisplay", "ddlToDisplay", "2");
			Assert.Contains(">127.5.0.2<", b.Html);
			Assert.Contains(">127.5.0.127<", b.Html);
			Assert.DoesNotContain(">127.5.0.70<", b.Html);
			// 100 addresses: a page of 64, then a last one of 36.
			b.Get("subnet.aspx?id=" + Subnet(0, "127.5.1.0", "127.5.1.99", 0, "partial page"));
			Assert.Equal(new[] { "0", "1" }, b.Options("ddlPage"));
			b.Post("ddlPage", "ddlPage", "1");
			Assert.Contains(">127.5.1.99<", b.Html);
		}

		[Fact]
		public void EditDescription()
		{
			long id = Subnet(0, "127.6.0.0", "127.6.0.255", 24, "old text");
			Browser b = Edit(id);
			Assert.Equal("old text", b.Value("txtDescription"));
			b.Post("btnUpdate", "txtDescription", "new text");
			Assert.Equal("new text", site.Scalar("select description from subnet where id=?", id));
		}

		[Fact]
		public void SplitByMaskThenDeleteTheChildren()
		{
			long id = Subnet(0, "127.7.0.0", "127.7.0.255", 24, "split by mask");
			Browser b = Edit(id);
			b.Post("btnGenForm", "ddlMask", "26");
			Assert.Equal("4", b.Value("labSubnetNumber"));
			Assert.Equal("127.7.0.192", b.Value("txtStartIp4"));
			b.Post("SubmitSplit", "txtDescription2", "second quarter");
			Assert.Contains("labOverInfo", b.Html);
			Assert.Equal(4L, site.Scalar("select count(*) from subnet where issubnet=1 and mask=26 and pid=?", id));
			Assert.Equal(IpAddr.dotIp2intIp("127.7.0.127"), site.Scalar("select endip from subnet where description=? and pid=?", "second quarter", id));
			b.Get("subnet_edit.aspx?id=" + id);
			Assert.Contains("<td>127.7.0.128</td><td>127.7.0.191</td>", b.Html);
			b.Post("btnDelSubnet");
			Assert.Equal(0L, site.Scalar("select count(*) from subnet where pid=?", id));
			Assert.Equal(0, site.OpenDbFiles());
		}

		[Fact]
		public void SplitByNumberOfSubnets()
		{
			long id = Subnet(0, "127.8.0.0", "127.8.0.255", 24, "split by number");
			Browser b = Edit(id);
			b.Post("lisMethod", "lisMethod", "1");
			Assert.Contains("ddlChildNetNumber", b.Html);
			b.Post("btnGenForm", "ddlChildNetNumber", "2");
			Assert.Equal("2", b.Value("labSubnetNumber"));
			b.Post("SubmitSplit", "txtStartIp1", "127.8.0.0", "txtEndIp1", "127.8.0.99", "txtStartIp2", "127.8.0.100", "txtEndIp2", "127.8.0.255");
			Assert.Equal(2L, site.Scalar("select count(*) from subnet where issubnet=0 and mask=0 and pid=?", id));
			Assert.Equal(IpAddr.dotIp2intIp("127.8.0.99"), site.Scalar("select endip from subnet where pid=? order by startip limit 1", id));
		}

		[Fact]
		public void DeleteRootNetworkAndItsRecords()
		{
			long id = Subnet(0, "127.9.0.0", "127.9.0.255", 24, "to delete");
			site.Exec("insert into ipinfo (ip,state) values(?,?)", IpAddr.dotIp2intIp("127.9.0.5"), 1);
			Browser b = Edit(id);
			b.Post("btnDelRootNet");
			Assert.EndsWith("subnet_edit_delover.htm", b.Location);
			Assert.Equal(0L, site.Scalar("select count(*) from subnet where id=?", id));
			Assert.Equal(0L, site.Scalar("select count(*) from ipinfo where ip=?", IpAddr.dotIp2intIp("127.9.0.5")));
			Assert.Equal(0, site.OpenDbFiles());
			Assert.Contains("deleted", b.Get("subnet_edit_delover.htm"));
		}

		[Fact]
		public void ScanLoopbackRangeWithAndWithoutHostNames()
		{
			long id = Subnet(0, "127.0.0.0", "127.0.0.7", 29, "loopback");
			site.Exec("insert into ipinfo (ip,state) values(?,?)", IpAddr.dotIp2intIp("127.0.0.3"), 0);
			Browser b = Edit(id);
			b.Post("btnScan");
			Assert.Equal((byte)1, site.Scalar("select state from ipinfo where ip=?", IpAddr.dotIp2intIp("127.0.0.3")));
			Assert.Equal(1L, site.Scalar("select count(*) from ipinfo where ip between ? and ?", IpAddr.dotIp2intIp("127.0.0.0"), IpAddr.dotIp2intIp("127.0.0.7")));
			b.Post("btnScan", "chkGetDns", "on");
			Assert.Equal(7L, site.Scalar("select count(*) from ipinfo where state=1 and ip between ? and ?", IpAddr.dotIp2intIp("127.0.0.1"), IpAddr.dotIp2intIp("127.0.0.7")));
			Assert.Equal("localhost", site.Scalar("select dns from ipinfo where ip=?", IpAddr.dotIp2intIp("127.0.0.1")));
		}
	}
}
