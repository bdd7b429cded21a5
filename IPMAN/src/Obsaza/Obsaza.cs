/*
 * Marks which addresses in a numeric range respond and can also store their host names in the
 * ipinfo table. ScanIpRange runs ScanSubnet on a new thread and waits for it. ScanSubnet pings the
 * range, clears state 1 within it, and then either marks the responders itself or hands each one
 * to one of 50 ScanCls workers. All work uses the caller's connection, which must already be open.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Data.OleDb;
using System.Threading;

namespace Obsaza
{
	/// <summary>
	/// IpScan 的摘要说明。
	/// </summary>
	public class IpScan
	{
		protected long _startIp;		   //开始Ip
		protected long _endIp;             //结束Ip
		protected OleDbConnection _conn = null; //数据连接
		protected Thread thScan = null;  //扫描线程
		protected bool _bGetDns = false;

		public IpScan()
		{
			_startIp = 0;
			_endIp = 0;
		}

		public void ScanIpRange(long startIp,long endIp,OleDbConnection conn,bool bGetDns)
		{
			// Returns without scanning when the connection is missing, either bound is zero, or
			// start is not below end, so a range of a single address is ignored.
			if(conn == null || startIp == 0 || endIp == 0 || startIp >= endIp)
				return;
			_startIp = startIp;	_endIp = endIp;
			_conn = conn;
			_bGetDns = bGetDns;
			thScan = new Thread(new ThreadStart(ScanSubnet));
			thScan.Start();
            // Join makes the call synchronous: it returns only after ScanSubnet and every worker
            // it started have finished.
            thScan.Join();
		}

		private void ScanSubnet()
		{
			//执行Ping测试
			long n = _endIp - _startIp +1;
			// One slot per address in the inclusive range; for start 100 and end 110, n is 11 and
			// slot i stands for address start + i. A slot left at -1 counts as no response, and
			// any value of zero or more counts as a response.
			int[] hostState = new int[n];
			for(int i=0;i<n;i++)
			{
				hostState[i] = -1;
			}
			Ping ping = new Ping();
			ping.PingSubnet(_startIp,(int)n,hostState);
			
			//首先将在线的设定为0，以便将不在线的主机ip标识出来
			OleDbCommand cmd = new OleDbCommand("update ipinfo set state=0 where state=1 and ip>=" + _startIp + " and ip<=" + _endIp,_conn);
			// Clearing state 1 first leaves state 0 on each address in the range that does not
			// respond below.
			cmd.ExecuteNonQuery();

			if(!_bGetDns)
			{
				for(int i=0;i<n;i++)
				{
					if(hostState[i] >= 0)
					{
						// Only rows already in ipinfo are marked; on this path, responders without
						// a row get none.
						OleDbCommand cmd2 = new OleDbCommand("update ipinfo set state=1 where ip='" + (_startIp + i).ToString() + "'",_conn);
						cmd2.ExecuteNonQuery();
					}
				}
				return;
			}

			//启动新的线程，获取dns信息
			int maxThread = 50;
			ScanCls[] scanThread = new ScanCls[maxThread];
			for(int i=0;i<maxThread;i++)
			{
				scanThread[i] = new ScanCls();
				scanThread[i].connection = _conn;
			}

			long cip = _startIp;
			int activeThread = 0;
			while(cip <= _endIp || activeThread != 0)
			{
				for(int i=0;i<maxThread && cip <= _endIp;i++)
				{
					while(cip <= _endIp && hostState[cip-_startIp] < 0)	cip ++;
					if(cip > _endIp)	break;
					// Addresses that did not respond are skipped above; an address is taken only
					// by a free slot, so a busy slot leaves cip for the next slot or pass.
					if(scanThread[i].scanThread == null || scanThread[i].scanThread.ThreadState == ThreadState.Stopped)
					{
						scanThread[i].ip = cip;
						cip ++;
						scanThread[i].scanThread = new Thread(new ThreadStart(scanThread[i].Scan));
						scanThread[i].scanThread.Start();
					}
				}
				activeThread = 0;
				
				//等待线程
				for(int i=0;i<maxThread;i++)
				{
					if(scanThread[i].scanThread != null && scanThread[i].scanThread.ThreadState != ThreadState.Stopped)
						activeThread ++;
				}
			}
			for(int i=0;i<maxThread;i++)
			{
				if(scanThread[i].scanThread != null)	
					scanThread[i].scanThread.Join();
			}
		}

	}

	public class ScanCls
	{
		/// <summary>
		/// Looks up the host name for ip and uses an empty name when the lookup fails, then writes
		/// state 1 with the name, trying an insert first and the update only when the insert
		/// throws.
		/// </summary>
		public void Scan()
		{
			string dns = null;
			if(_ip == 0 || _conn == null)	return;

			string ip = IpAddr.intIp2dotIp(_ip);
			try
			{
				IPHostEntry ha = Dns.GetHostByAddress(ip);
				dns = ha.HostName;
			}
			catch(Exception)
			{
			}
			OleDbCommand cmd = new OleDbCommand("insert into [ipinfo] (ip,state,dns) values(" + _ip.ToString() + ",1,@dns)",_conn);
			OleDbCommand cmd2 = new OleDbCommand("update [ipinfo] set state=1,dns=@dns where ip='" + _ip.ToString() + "'",_conn);
			if(dns != null)
			{
				cmd.Parameters.Add("@dns",dns);
				cmd2.Parameters.Add("@dns",dns);
			}
			else
			{
				cmd.Parameters.Add("@dns","");
				cmd2.Parameters.Add("@dns","");
			}
			bool bConflict = false;
			// Every worker shares one connection, and this lock lets only one worker at a time run
			// commands on it.
			Monitor.Enter(_conn);
			try
			{
				cmd.ExecuteNonQuery();
				// bConflict is set only after the insert succeeds, so the update below runs only
				// when the insert failed.
				bConflict = true;
			}
			catch(Exception)
			{
			}
			if(!bConflict)
			{
				try
				{
					cmd2.ExecuteNonQuery();
				}
				catch(Exception)
				{
				}
			}
			Monitor.Exit(_conn);
		}

		public long ip
		{
			set{_ip = value;}
			get{return _ip;}
		}

		public OleDbConnection connection
		{
			set{_conn = value;}
		}

		protected long _ip = 0;
		private OleDbConnection _conn = null;
		public Thread scanThread = null;
	}
}
