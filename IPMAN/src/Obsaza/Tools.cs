/*
 * Static helpers for the web pages: an MD5 hash of a string, a fixed HTML header link, a glyph for
 * a state byte, and display names for syslog facility and severity numbers. None of them keeps
 * state, and the instance constructor is empty.
 */
using System;

namespace Obsaza
{
	/// <summary>
	/// Summary description for Tools.
	/// </summary>
	public class Tools
	{
		public Tools()
		{
		}

		#region 实现 MD5 算法
		// Md5 String，返回进行Md5之后的结果，仅供User Admin 模块使用
		public static string Md5String(string str)
		{
			// Delegates to FormsAuthentication with "MD5", which returns the digest as a
			// hexadecimal string.
			return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str,"MD5");
		}
		#endregion
		#region 返回头部HTML码
		public static string GetHeadString(string page)
		{
			System.Text.StringBuilder sbHead = new System.Text.StringBuilder(1000);
			
			sbHead.Append("<HR>");
			sbHead.Append("<a href=IP.aspx>IP地址管理</a>");
			sbHead.Append("<HR>");

			return sbHead.ToString();
		}
		#endregion

		#region 获取状态位图形字符

		public static string GetStatePicture(byte nState)
		{
			// States 1 and 2 give filled and hollow squares. 0 and any other byte give an empty
			// string, so the cell stays blank.
			switch (nState)
			{
				case 0:
					return "";
				case 1:
					return "<font color=black>■</font>"; // 成功
				case 2:
					return "<font color=black>□</font>"; // 失败
				default:
					return "";
			}
		}
		#endregion

		#region Convert Facility & Level
		public static string GetFacilityString(int nFacility)
		{    
			// Covers codes 0 to 23, where 16 to 23 map to Local0 to Local7. Any other number,
			// negative ones included, gives "Unknown".
			switch (nFacility)
			{
				case 0:
					return "Kernel"; 
				case 1:
					return "User"; 
				case 2:
					return "Mail"; 
				case 3:
					return "Daemons"; 
				case 4:
					return "Auth"; 
				case 5:
					return "Syslog";
				case 6:
					return "LPR";
				case 7:
					return "News";
				case 8:
					return "UUCP";
				case 9:
					return "Cron";
				case 10:
					return "Security";
				case 11:
					return "FTP daemon";
				case 12:
					return "NTP";
				case 13:
					return "Log audit";
				case 14:
					return "Log alert";
				case 15:
					return "Clock daemon";
				case 16:
					return "Local0";
				case 17:
					return "Local1"; 
				case 18:
					return "Local2"; 
				case 19:
					return "Local3";
				case 20:
					return "Local4";
				case 21:
					return "Local5"; 
				case 22:
					return "Local6"; 
					
				case 23:
					return "Local7"; 
				default:
					return "Unknown";
			}
		}

		public static string GetLevelString(int nLevel)
		{
			// Covers severity codes 0 (Emergency) to 7 (Debug); values outside that range give
			// "Unknown".
			switch (nLevel)
			{
				case 0:
					return "Emergency"; 
				case 1:
					return "Alert"; 
				case 2:
					return "Critical"; 
				case 3:
					return "Error"; 
				case 4:
					return "Warning";
				case 5:
					return "Notice";
				case 6:
					return "Informational";
				case 7:
					return "Debug";
				default:
					return "Unknown";
			}
		}
		#endregion
	}
}
