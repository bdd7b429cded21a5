/*
 * Finds which addresses in a numeric IP range answer a ping and records the result in the ipinfo
 * table, optionally with a reverse-DNS name. ScanIpRange runs ScanSubnet on a new thread and joins
 * it, so the caller blocks until the whole scan ends. ScanSubnet first turns state 1 to 0 across
 * the range. It then sets state 1 for each responder, either directly or through a pool of 50
 * ScanCls workers that also look up the host name.
 */
namespace Obsaza
{
	using System;
	using System.Threading;
	using System.Net.Sockets;
	using System.Net;
	using System.Data.OleDb;

	public class IpScan
	{
		protected long _startIp;		// 扫描的起始IP
		protected long _endIp;			// 扫描的中止IP
		protected OleDbConnection _conn = null;	// 数据库连接
		protected Thread thScan = null;	// 扫描线程
		protected bool _bGetDns = false;	// 是否获取域名

		public IpScan()
		{
			_startIp = 0;
			_endIp = 0;
		}

		/// <summary>
		/// Returns without scanning when there is no connection, when either bound is 0, or when
		/// the start is not below the end. The range is inclusive, so 10 to 20 covers 11 hosts.
		/// </summary>
		public void ScanIpRange( long startIp, long endIp, OleDbConnection conn, bool bGetDns )
		{
			if( conn == null || startIp == 0 || endIp == 0 || startIp >= endIp )
				return;

			_startIp = startIp;
			_endIp = endIp;
			_conn = conn;
			_bGetDns = bGetDns;
	
			thScan = new Thread( new ThreadStart( ScanSubnet ) );
			thScan.Start();
			thScan.Join();
		}

		private void ScanSubnet()
		{
			long nTotalHosts;
			nTotalHosts = _endIp-_startIp+1;
			int[] respArray = new int[nTotalHosts];

			for(int k=0; k<nTotalHosts; k++ )
				respArray[k] = -1;
			Ping ping = new Ping();

			ping.PingSubnet( _startIp, (int)nTotalHosts, respArray );

			OleDbCommand cmdSetAllOff = new OleDbCommand( "update ipinfo set state=0 where state=1 and ip>="+_startIp+ " and ip<=" + _endIp, _conn );
			cmdSetAllOff.ExecuteNonQuery();

			if( !_bGetDns )
			{
				int nIndex;
				// 只扫描
				// 将ping 通而且在有效范围中的IP的状态设置成1

				for( nIndex=0; nIndex< nTotalHosts; nIndex++ )
				{
					if( respArray[nIndex] >= 0 )
					{
						OleDbCommand cmdSetAliveOn = new OleDbCommand( "update ipinfo set state=1 where ip=" + (_startIp + nIndex).ToString(), _conn );
						cmdSetAliveOn.ExecuteNonQuery();
					}
				}
				return ;
			}

			// 扫描并且获取DNS
			int MaxThread = 50;
			int nThreadIndex;
			
			ScanCls[] scan = new ScanCls[MaxThread];

			for( nThreadIndex=0; nThreadIndex<MaxThread; nThreadIndex++)
			{
				scan[nThreadIndex] = new ScanCls();
				scan[nThreadIndex].connection = _conn;
			}

			long i;
			int nThreadNumber;

			// Repeats until every responding address has been handed out and no worker thread is
			// still running. Each pass skips non-responders, gives the next address to any slot
			// whose thread is unset or stopped, and then counts the slots still busy. It spins
			// without sleeping while it waits.
			for( i = _startIp, nThreadNumber = 0; i<= _endIp || nThreadNumber != 0 ; )
			{
				for( nThreadIndex = 0; nThreadIndex < MaxThread && i<= _endIp ; nThreadIndex++ )
				{
					while( i <= _endIp && respArray[i-_startIp]<0 )
					{
						i++;
					}
					if( i > _endIp )
						break;
					if( scan[nThreadIndex].scanThread == null || scan[nThreadIndex].scanThread.ThreadState ==  ThreadState.Stopped )
					{
						scan[nThreadIndex].ip = i;
						i++;
						scan[nThreadIndex].scanThread = new Thread( new ThreadStart( scan[nThreadIndex].Scan ) );
						scan[nThreadIndex].scanThread.Start();
					}
				}
				nThreadNumber = 0;
				for( nThreadIndex=0; nThreadIndex<MaxThread; nThreadIndex++ )
				{
					if( scan[nThreadIndex].scanThread != null && scan[nThreadIndex].scanThread.ThreadState !=  ThreadState.Stopped )
					{
						nThreadNumber ++;
					}
				}
			}
			for( nThreadIndex=0; nThreadIndex<MaxThread; nThreadIndex++ )
			{
				if( scan[nThreadIndex].scanThread != null )
					scan[nThreadIndex].scanThread.Join();
			}
		}
	}//end IpScan
	
	public class ScanCls
	{
		public void Scan()
		{
			//作用:扫描一个给定IP
			if( _ip == 0 || _conn == null)
				return ;
			string haddr = IpAddr.intIp2dotIp(_ip);			
			IPHostEntry hentry;
			string strDns = null;
			
			try
			{
				hentry = Dns.GetHostByAddress(haddr);
				strDns = hentry.HostName;
			}
			catch (Exception )
			{
			}
			// Rows with state 2 are left unchanged, and a failed reverse lookup stores an empty
			// dns. Only the query runs under the connection lock, and any database error is
			// ignored.
			OleDbCommand cmd = new OleDbCommand( "update [ipinfo] set state=1,dns=@dns where ip=" + _ip + " and not state=2", _conn );
			if( strDns != null )
				cmd.Parameters.Add("@dns", strDns);
			else
				cmd.Parameters.Add("@dns", "");
			Monitor.Enter(_conn );
			try 
			{
				cmd.ExecuteNonQuery();
			}
			catch( Exception )
			{
			}
			finally
			{
				Monitor.Exit(_conn);
			}
		}
		
		public long ip
		{
			get{ return _ip; }
			set{ _ip = value;}
		}
		
		public OleDbConnection connection
		{
			set{		_conn = value;	}
		}

		protected long _ip = 0;
		OleDbConnection _conn = null;
		
		public Thread scanThread = null;


	} //end ScanCls
}
