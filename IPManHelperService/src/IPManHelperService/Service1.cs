namespace IPManHelperService
{
	using System;
	using System.ServiceProcess;
	using System.Data.OleDb;
	using System.Timers;
	using System.Threading;


	/// <summary>
	/// Windows service that pings the addresses in IpMonitor every five minutes and runs the syslog
	/// receiver.
	/// </summary>
	public class Service1 : System.ServiceProcess.ServiceBase
	{
		private System.Timers.Timer timerPing;

		private System.ComponentModel.Container components = null;
		private OleDbConnection conn = null;
		private	Syslogger syslogger = null;

		public Service1()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		private static void Main()
		{
			System.ServiceProcess.ServiceBase[] ServicesToRun;

			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new Service1() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.timerPing = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.timerPing)).BeginInit();
			// 
			// timerPing
			// 
			this.timerPing.Elapsed += new System.Timers.ElapsedEventHandler(this.timerPing_Elapsed);
			// 
			// Service1
			// 
			this.ServiceName = "IpManHelperService";
			((System.ComponentModel.ISupportInitialize)(this.timerPing)).EndInit();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Set things in motion so your service can do its work.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			// The database file path comes from the DBFile app setting; one connection is shared
			// by the timer and the syslog threads.
			conn = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Configuration.ConfigurationSettings.AppSettings[@"DBFile"]);
			conn.Open();

			syslogger = new Syslogger( conn );
			syslogger.Start();

			// 5*60*1000 ms = 300000 ms, one ping round every five minutes.
			timerPing.Interval = 5*60*1000;
			timerPing.Start();
		}
 
		/// <summary>
		/// Stop this service.
		/// </summary>
		protected override void OnStop()
		{
			timerPing.Stop();
			syslogger.Stop();
			conn.Close();
		}

		private void timerPing_Elapsed(object sender, ElapsedEventArgs e)
		{
			int nCount = 0;
			int nValidCount = 0;

			long[] ipList;
			int[] respArray;

			// The syslog threads write on the same connection, so the round holds its lock.
			Monitor.Enter(conn);
			try
			{
				OleDbCommand cmd = new OleDbCommand("select count(*) from IpMonitor", conn);
				nCount= (int)cmd.ExecuteScalar();
				if( nCount <=0 )
					return ;
				ipList =  new long[nCount];
				respArray = new int[nCount];
				OleDbCommand cmd2 = new OleDbCommand("select * from [IpMonitor]", conn );
				OleDbDataReader dr;
				dr = cmd2.ExecuteReader();
				// Stops at whichever comes first, the counted total or the end of the reader, so
				// nValidCount holds only the rows actually read.
				for( int i=0; i<nCount && dr.Read(); i++ )
				{					
					ipList[i] = long.Parse(dr["IP"].ToString());
					respArray[i] = -1;
					nValidCount = i+1;
				}
				dr.Close();
				Obsaza.Ping ping = new Obsaza.Ping();
				ping.PingIpList( ipList, nValidCount, respArray );

				OleDbCommand cmd3 = new OleDbCommand();
				cmd3.Connection = conn;
				for( int i=0; i<nValidCount; i++ )
				{
					string strSql;
					// Ping leaves -1 for no reply; a reply time of 0 ms (the host itself) is a reply.
					if( respArray[i] >= 0 )
					{
						// Only answering addresses get their response count and last response time
						// updated; pingcount goes up either way.
						strSql = "update IpMonitor set state=1,pingcount=pingcount+1,responsecount=responsecount+1,lastresponse=#"+System.DateTime.Now.ToString() + "# where ip='"+ipList[i]+"'";
					}
					else
					{
						strSql = "update IpMonitor set state=0,pingcount=pingcount+1 where ip='" + ipList[i] + "'";
					}
					cmd3.CommandText = strSql;
					cmd3.ExecuteNonQuery();
				}
			}
			catch( Exception )
			{
			}
			finally
			{
				Monitor.Exit(conn);
			}

		}
	}
}
