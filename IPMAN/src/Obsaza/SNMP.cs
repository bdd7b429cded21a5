namespace Obsaza
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	
	/// <summary>
	/// Summary description for SNMP.
	/// </summary>
	internal class SNMP
	{
		// consturctors
		public SNMP()
		{
		}
		/// <summary>
		/// This method builds SNMP - v1 compliant byte packet and posts it to port number 161 
		/// </summary>
		/// <param name="request">GET / GETNEXT</param>
		/// <param name="host">DNS Name or IP Address</param>
		/// <param name="community">Community name</param>
		/// <param name="mibstring">MIB OID</param>
		/// <returns></returns>
		public byte[] get(string request,string host,string community,string mibstring)
		{
			byte[] mibout = new byte[1024];
			byte[] mibin = new byte[1024];
			int commlength, miblength, i, j;
			int length;

			commlength = community.Length;

			string[] mib_array = mibstring.Split('.');
			miblength = mib_array.Length;


			// MIB Conversion into SNMP format
			// For e.g. 1.3.6.1.2.1.1.1.0 is '2b 06 01 02 01 01 01 00' in Hex.
			int temp, mib_len;
			int count = 0; j = 0;
			mib_len = miblength ;
			for (i=0; i < mib_len; i++)
			{
				temp = Convert.ToInt16(mib_array[i]);
				if (temp > 127)
				{
					mibin[j]=Convert.ToByte(128+temp/128);
					mibin[j+1]=Convert.ToByte(temp-(temp/128)*128);
					j+=2;
					miblength++;
				}
				else
				{
					mibin[j]=Convert.ToByte(temp);
					j++;
				}
			}


			length=29+commlength+miblength-1;

			mibout[count++]=0x30;
			mibout[count++]=Convert.ToByte(length-2);	// Length of packet after this byte
			mibout[count++]=0x02;
			mibout[count++]=0x01;
			mibout[count++]=0x00;
			mibout[count++]=0x04;
			mibout[count++]=Convert.ToByte(commlength);	// Length of community string

			byte[] b = System.Text.Encoding.ASCII.GetBytes(community);

			for (i=0;i < b.Length;i++)
			{
				mibout[count++]=b[i];			// Community Name
			}

			if (request=="get")
				mibout[count++]=0xa0;
			else
				mibout[count++]=0xa1;

			mibout[count++]=Convert.ToByte(0x14+miblength-1);

			mibout[count++]=0x02;mibout[count++]=0x04;		//4byte
			mibout[count++]=0x00; mibout[count++]=0x00;mibout[count++]=0x00;mibout[count++]=0x01;
			mibout[count++]=0x02;mibout[count++]=0x01;mibout[count++]=0x00;
			mibout[count++]=0x02;mibout[count++]=0x01;mibout[count++]=0x00;
			mibout[count++]=0x30;
			mibout[count++]=Convert.ToByte(0x06+miblength-1);
			mibout[count++]=0x30;
			mibout[count++]=Convert.ToByte(0x06+miblength-1-2);
			mibout[count++]=0x06;
			mibout[count++]=Convert.ToByte(miblength-1);
			mibout[count++]=0x2b;


			for (i=2;i < miblength;i++)
			{
				mibout[count++]=mibin[i];
			}

			mibout[count++]=0x05;
			mibout[count++]=0x00;

			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);  

			s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000); 

			System.Net.IPHostEntry IPHost=System.Net.Dns.Resolve(host);
			System.Net.IPEndPoint ep =  new IPEndPoint(IPHost.AddressList[0],161);

			EndPoint epend = ep;
			s.SendTo(mibout, 29 + commlength + miblength - 1,0,ep); 
			try
			{
				s.ReceiveFrom( mibout, ref epend );
			}
			catch(SocketException)
			{
				mibout[0] = 0xff;
			}
			s.Close();
			return mibout;
		}

		// This method resolves SNMP - v1 response packet in to OID ( in dotted format )
		public string getnextMIB(byte[] mibin)
		{
			string mib = "1.3";
			int commlength,miblength;
			int count,i;
			int temp;


			commlength = mibin[6];
			count = 6+commlength+17;

			miblength = mibin[count++] -1;

			count+=2;

			for (i=count;i < count+miblength;i++)
			{
				temp = Convert.ToInt16(mibin[i]);
				if (temp > 128)
				{
					temp = ((temp-128)*128) + Convert.ToInt16(mibin[i+1]);
					i++;
				}
				mib = mib + "." + temp;
			}

			return(mib);
		}

		// This method resolves SNMP - v1 response packet and gets the result string
		public string getString(string request,string host,string community,string mibstring)
		{
			int count,miblength,commlength,length;
			string result;

			byte[] mibin=get(request,host,community,mibstring);
			if(mibin[0]==0xff)
				return null;

			count=0;
			count++;
			// check the length byte
			if (mibin[1] > 0x80)
				count += (mibin[1] - 0x80);
			count++;
			count++;
			count += mibin[count];
			count++;
			count++;
			count += mibin[count];
			count++;	//0x04
			count++;
			if (mibin[count] > 0x80)
				count += (mibin[count] - 0x80);
			count++;	//0x30
			count++;
			count += mibin[count];
			count ++;	//0x30
			count ++;
			count += mibin[count];
			count ++;	//0x30
			count ++;
			count += mibin[count];
			count ++;	//0x30
			count ++;
			if (mibin[count] > 0x80)
				count+=(mibin[count] - 0x80);
			count ++;	//0x30
			count ++;
			if (mibin[count] > 0x80)
				count += (mibin[count] - 0x80);

			count++;	//variable val length!!!
			count++;	// 0x02
			count += mibin[count];	// subnet value length
			count++;	// 0x04 , 0x03, 0x02
			count++;
			if (mibin[count] <= 0x80)
			{
				length = mibin[count];
			}
			else
			{
				if ( mibin[count] == 0x81 )
				{
					length = mibin[count+1];
				}
				else
				{
					length = mibin[count+1] * 0x100 + mibin[count+2];
				}
				count += (mibin[count] - 0x80);
			}
			count++;	// first byte of response

			commlength = length;
			miblength = count;

			result= System.Text.Encoding.ASCII.GetString(mibin, miblength, commlength);

			return result;
		}	
	}
}
