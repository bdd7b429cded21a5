extern alias service;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using Service1 = service::IPManHelperService.Service1;

namespace IPMAN.Tests
{
	/// <summary>The service's own Service1, started as the service starts it, on a fresh database (DBFile of App.config).</summary>
	public class ServiceFixture : IDisposable
	{
		public readonly string DbFile = Path.GetFullPath("service-test.db");
		public readonly Service1 Service = new Service1();

		public ServiceFixture()
		{
			foreach(string file in Directory.GetFiles(Path.GetDirectoryName(DbFile), "service-test.db*"))
				File.Delete(file);
			Process.Start("sh", "-c \"sqlite3 '" + DbFile + "' < '" + Path.Combine(SiteFixture.Repo(), "IPMAN/src/db/ipman.sql") + "'\"").WaitForExit();
			Call("OnStart", new object[] { new string[0] });
		}

		public void Call(string method, params object[] arguments)
		{
			typeof(Service1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Service, arguments);
		}

		public object Scalar(string sql, params object[] values) { return Db.Scalar(DbFile, sql, values); }

		public void Dispose()
		{
			Call("OnStop");
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}

	[CollectionDefinition("service")]
	public class ServiceCollection { }

	[Collection("service")]
	public class ServiceTests : IClassFixture<ServiceFixture>
	{
		readonly ServiceFixture fixture;
		public ServiceTests(ServiceFixture fixture) { this.fixture = fixture; }

		[Fact]
		public void PingRoundCountsAnsweringLoopbackAddresses()
		{
			fixture.Scalar("insert into IpMonitor (ip,description) values(?,?),(?,?),(?,?)", 2130706433, "lo 1", 2130706434, "lo 2", 2130706435, "lo 3");
			fixture.Call("timerPing_Elapsed", null, null);
			Assert.Equal(3L, fixture.Scalar("select count(*) from IpMonitor where state=1 and pingcount=1 and responsecount=1"));
			DateTime last = DateTime.Parse((string)fixture.Scalar("select min(lastresponse) from IpMonitor"));
			Assert.InRange(last, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void PingKeepsEachReplysTimeAsItCame()
		{
			// The round's Obsaza.Ping, over a receive window of 2*60+100 ms: loopback answers at once.
			Type ping = typeof(Service1).Assembly.GetType("Obsaza.Ping");
			int[] times = { -1, -1 };
			ping.GetMethod("PingIpList").Invoke(Activator.CreateInstance(ping), new object[] { new long[] { 2130706433, 2130706434 }, 2, times });
			Assert.All(times, time => Assert.InRange(time, 0, 100));
		}

		[Fact]
		public void SyslogOverUdpAndTcpIsStoredWithFacilityAndLevel()
		{
			IPAddress bound = Dns.GetHostByName(Dns.GetHostName()).AddressList[0];
			Assert.True(IPAddress.IsLoopback(bound));
			using(UdpClient udp = new UdpClient())
				foreach(string message in new[] { "<6>kernel: one digit", "<191>three digits", "<5>a>b", "no priority" })
					udp.Send(Encoding.ASCII.GetBytes(message), message.Length, new IPEndPoint(bound, 514));
			using(TcpClient tcp = new TcpClient())
			{
				tcp.Connect(bound, 514);
				tcp.GetStream().Write(Encoding.ASCII.GetBytes("<13>over tcp"), 0, 12);
			}
			for(int i = 0; i < 50 && (long)fixture.Scalar("select count(*) from LogData") < 5; i++)
				Thread.Sleep(100);
			Assert.Equal(5L, fixture.Scalar("select count(*) from LogData where source=?", bound.ToString()));
			foreach(string expected in new[] { "0 6 <6>kernel: one digit", "23 7 <191>three digits", "0 5 <5>a>b", "-1 -1 no priority", "1 5 <13>over tcp" })
				Assert.Equal(expected, fixture.Scalar("select facility||' '||level||' '||message from LogData where message=?", expected.Split(new[] { ' ' }, 3)[2]));
		}

	}

	[Collection("service")]
	public class MonoServiceTests
	{
		[Fact]
		public void StartsUnderMonoServiceStoresLoggerMessageAndStops()
		{
			string repo = SiteFixture.Repo(), db = Path.Combine(repo, "IPMAN/src/db/ipman.db");
			string message = "service test " + Guid.NewGuid().ToString("N");
			Process service = Process.Start(new ProcessStartInfo("bash", Path.Combine(repo, "scripts/service.sh")) { UseShellExecute = false });
			TcpClient connected = new TcpClient();
			try
			{
				long stored = 0;
				for(int i = 0; i < 60 && stored == 0; i++)
				{
					Thread.Sleep(1000);
					Assert.False(service.HasExited);
					Process.Start("logger", "--udp --server " + Dns.GetHostName() + " --port 514 \"" + message + "\"").WaitForExit();
					if(File.Exists(db)) stored = (long)Db.Scalar(db, "select count(*) from LogData where message like ?", "%" + message);
				}
				Assert.True(stored > 0);
				// A syslog client that resets its TCP connection ends its own receiver, not the service.
				IPAddress bound = Dns.GetHostByName(Dns.GetHostName()).AddressList[0];
				using(TcpClient reset = new TcpClient())
				{
					reset.Connect(bound, 514);
					reset.LingerState = new LingerOption(true, 0);
					Thread.Sleep(500);
				}
				Thread.Sleep(1000);
				Assert.False(service.HasExited);
				// Nor does a client still connected keep it from stopping.
				connected.Connect(bound, 514);
			}
			finally
			{
				Process.Start("kill", "-TERM " + service.Id).WaitForExit();
				Assert.True(service.WaitForExit(20000));
				connected.Close();
				if(File.Exists(db)) Db.Scalar(db, "delete from LogData where message like ?", "%" + message);
			}
			Assert.Equal(0, service.ExitCode);
		}
	}
}
