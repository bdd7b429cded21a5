/*
 * Shows and edits the stored details of one address, named by the ip request value, in the ipinfo
 * table of the Jet database that the DBFile setting names. Page_Init applies the language cookie
 * and fills the captions from the application-wide ResourceManager. Page_Load builds a new
 * connection on each request. On first load it fills the form through UpdatePage and enables the
 * buttons only for a session whose logined value is "TRUE"; postbacks from any other session are
 * redirected. The update button writes the form back as an update or an insert, depending on
 * whether a row exists, and the delete button removes the row and blanks the form. Each database
 * method opens and closes the shared connection itself.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Threading;
using System.Globalization;
using System.Resources;

using Obsaza;

namespace IPMAN
{
	/// <summary>
	/// ipinfo 的摘要说明。
	/// </summary>
	public class ipinfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label labTitle;
		protected System.Web.UI.WebControls.HyperLink lnkBack;
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Label labIp1;
		protected System.Web.UI.WebControls.Label labIP;
		protected System.Web.UI.WebControls.Label labState1;
		protected System.Web.UI.WebControls.DropDownList ddlState;
		protected System.Web.UI.WebControls.Label labHostname1;
		protected System.Web.UI.WebControls.TextBox txtDns;
		protected System.Web.UI.WebControls.Label labMac1;
		protected System.Web.UI.WebControls.TextBox txtMac;
		protected System.Web.UI.WebControls.Label labDescription1;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.Label labUser1;
		protected System.Web.UI.WebControls.TextBox txtUser;
		protected System.Web.UI.WebControls.Label labLocation1;
		protected System.Web.UI.WebControls.TextBox txtLocation;
		protected System.Web.UI.WebControls.Label labPhone1;
		protected System.Web.UI.WebControls.TextBox txtPhone;
		protected System.Web.UI.WebControls.Label labEMail1;
		protected System.Web.UI.WebControls.TextBox txtEMail;
		protected System.Web.UI.WebControls.Label labConnectingDevice1;
		protected System.Web.UI.WebControls.TextBox txtConnectingDevice;
		protected System.Web.UI.WebControls.Label labDeviceType1;
		protected System.Web.UI.WebControls.TextBox txtDeviceType;
		protected System.Web.UI.WebControls.Label labCPU1;
		protected System.Web.UI.WebControls.TextBox txtCPU;
		protected System.Web.UI.WebControls.Label labMEM1;
		protected System.Web.UI.WebControls.TextBox txtMEM;
		protected System.Web.UI.WebControls.Label labHardDisk1;
		protected System.Web.UI.WebControls.TextBox txtHardDisk;
		protected System.Web.UI.WebControls.Label labCD1;
		protected System.Web.UI.WebControls.TextBox txtCD;
		protected System.Web.UI.WebControls.Label labMonitor1;
		protected System.Web.UI.WebControls.TextBox txtMonitor;
		protected System.Web.UI.WebControls.Label labNetworkInterface1;
		protected System.Web.UI.WebControls.TextBox txtNetworkInterface;
		protected System.Web.UI.WebControls.Label labOS1;
		protected System.Web.UI.WebControls.TextBox txtOS;
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.WebControls.Button btnDelete;

		/// <summary>
		/// Created anew in Page_Load on every request and left closed there; each database method
		/// opens it before use and closes it afterwards.
		/// </summary>
		private OleDbConnection conn = null;
		/// <summary>
		/// Set from Request["ip"] on each request, an indexer that searches the query string, form,
		/// cookies and server variables, so postbacks see it only while the request still carries
		/// it.
		/// </summary>
		private string ip = null;	//ip
		/// <summary>
		/// Shared by the whole application through Application["RM"]; when it is absent, every
		/// caption keeps its markup text.
		/// </summary>
		protected ResourceManager rm = null;

		private void Page_Init(System.Object sender, System.EventArgs e)
		{
			//语言支持
			if(Request.Cookies.Get("language") != null)
			{
				// CreateSpecificCulture turns a neutral name into a specific culture so that it
				// can also drive formatting; a name it does not know makes it throw.
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				// The UI culture decides which resource set GetString reads.
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			}
			rm = (ResourceManager)Application["RM"];
			if(rm != null)
			{
				labTitle.Text = rm.GetString("ipinfo_title");
				labState1.Text = rm.GetString("ipinfo_state");
				labHostname1.Text = rm.GetString("ipinfo_Hostname");
				labMac1.Text = rm.GetString("ipinfo_mac");
				labDescription1.Text = rm.GetString("ipinfo_description");
				labUser1.Text = rm.GetString("ipinfo_user");
				labLocation1.Text = rm.GetString("ipinfo_location");
				labPhone1.Text = rm.GetString("ipinfo_phone");
				labEMail1.Text = rm.GetString("ipinfo_email");
				labConnectingDevice1.Text = rm.GetString("ipinfo_connectingdevice");
				labDeviceType1.Text = rm.GetString("ipinfo_devicetype");
				labCPU1.Text = rm.GetString("ipinfo_cpu");
				labMEM1.Text = rm.GetString("ipinfo_mem");
				labHardDisk1.Text = rm.GetString("ipinfo_harddisk");
				labCD1.Text = rm.GetString("ipinfo_cddvd");
				labMonitor1.Text = rm.GetString("ipinfo_monitor");
				labNetworkInterface1.Text = rm.GetString("ipinfo_networkinterface");
				labOS1.Text = rm.GetString("ipinfo_os");
				btnUpdate.Text = rm.GetString("ipinfo_update");

				// Assumes the markup gives the state list at least three items, in this order.
				ddlState.Items[0].Text = rm.GetString("state0");
				ddlState.Items[1].Text = rm.GetString("state1");
				ddlState.Items[2].Text = rm.GetString("state2");
				// The back link text puts an image tag ahead of the localized caption.
				lnkBack.Text = "<img border=0 src='images/back.gif'>" + rm.GetString("ipinfo_back");
				labIp1.Text = rm.GetString("ipinfo_ipaddress");
				btnDelete.Text = rm.GetString("ipinfo_delete");
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request["ip"] != null)
			{
				ip = Request["ip"];
			}
			output.Text = "";
			// The connection string is rebuilt on every request from the DBFile setting, mapped to
			// a physical path; nothing is opened here.
			conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]));

			// Loading and the login check happen on first load only; the posted form and view
			// state carry field values, button states and the back link into postbacks.
			if(!this.Page.IsPostBack)
			{
				// UpdatePage and the address label after it both depend on ip, and a missing or
				// non-numeric ip makes Int64.Parse throw, so callers must pass the numeric
				// address.
				UpdatePage();

				//设置ip信息
				labIP.Text = IpAddr.intIp2dotIp(Int64.Parse(ip));	
				
				// The referring page is captured once, on first load, so after postbacks the back
				// link still points there and not at this page.
				lnkBack.NavigateUrl = Request.ServerVariables["HTTP_REFERER"];
				//查看是否登陆
				if(Session["logined"] != null && Session["logined"].ToString() == "TRUE")
				{
					btnUpdate.Enabled = true;
					btnDelete.Enabled = true;
				}
				else
				{
					btnUpdate.Enabled = false;
					btnDelete.Enabled = false;
				}
			}
			else if(Session["logined"] == null || Session["logined"].ToString() != "TRUE")
			{
				// Response.Redirect ends the response, so a postback from a session that is not
				// logged in never reaches btnUpdate_Click or btnDelete_Click.
				Response.Redirect("authen_err.aspx");
			}
		}

		/// <summary>
		/// Loads the row for ip into the form fields; if no row matches, the fields keep their
		/// markup values. A null ip is sent as an empty string.
		/// </summary>
		private void UpdatePage()
		{
			// The OleDb provider binds parameters by position, not by name, so the single Add
			// below fills the one placeholder.
			OleDbCommand cmd = new OleDbCommand("select * from [ipinfo] where ip=@ip",conn);
			cmd.Parameters.Add("@ip",ip == null ? "" : ip);
			conn.Open();
			OleDbDataReader dr = cmd.ExecuteReader();
			if(dr.Read())
			{
				string sState = dr["state"].ToString();
				// Setting SelectedValue to a value that no list item has throws, so an empty state
				// column is read as "0".
				if(sState == "")	sState = "0";
				ddlState.SelectedValue = sState;
				txtDns.Text = dr["dns"].ToString();
				txtMac.Text = dr["mac"].ToString();
				txtDescription.Text = dr["description"].ToString();
				txtUser.Text = dr["user"].ToString();
				txtLocation.Text = dr["location"].ToString();
				txtPhone.Text = dr["Phone"].ToString();
				txtEMail.Text = dr["EMail"].ToString();
				txtConnectingDevice.Text = dr["ConnectingDevice"].ToString();
				txtDeviceType.Text = dr["DeviceType"].ToString();
				txtCPU.Text = dr["CPU"].ToString();
				txtMEM.Text = dr["MEM"].ToString();
				txtHardDisk.Text = dr["HardDisk"].ToString();
				txtCD.Text = dr["CD"].ToString();
				txtMonitor.Text = dr["Monitor"].ToString();
				txtNetworkInterface.Text = dr["networkInterface"].ToString();
				txtOS.Text = dr["OS"].ToString();
			}
			dr.Close();
			conn.Close();
		}


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion

		/// <summary>
		/// Saves the form for ip. It reads the row first and then either updates it in place or
		/// inserts a new one, so one button covers both cases. Database errors are caught and shown
		/// in output together with the SQL text, and the form keeps what the user typed.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			OleDbCommand cmd = new OleDbCommand("select * from [ipinfo] where ip=@ip",conn);
			cmd.Parameters.Add("@ip",ip == null ? "" : ip);
			//执行更新
			conn.Open();
			OleDbDataReader dr = cmd.ExecuteReader();
			if(dr.Read())
			{
				// The reader must be closed before another command runs on the same connection.
				dr.Close();
				// Placeholders are matched by position, so the Add calls below must follow the
				// order of the SET list and end with @ip for the WHERE clause; reordering either
				// side writes values into the wrong columns.
				OleDbCommand cmdUpdate = new OleDbCommand("Update ipinfo set [state]=@state,[dns]=@dns,[mac]=@mac,[description]=@description,[user]=@user,location=@location,phone=@phone,email=@email,ConnectingDevice=@ConnectingDevice,DeviceType=@DeviceType,cpu=@cpu,mem=@mem,harddisk=@harddisk,cd=@cd,monitor=@monitor,NetworkInterface=@NetworkInterface,os=@os where ip=@ip",conn);
				cmdUpdate.Parameters.Add("@state",ddlState.SelectedValue);
				cmdUpdate.Parameters.Add("@dns",txtDns.Text);
				cmdUpdate.Parameters.Add("@mac",txtMac.Text);
				cmdUpdate.Parameters.Add("@description",txtDescription.Text);
				cmdUpdate.Parameters.Add("@user",txtUser.Text);
				
				cmdUpdate.Parameters.Add("@location",txtLocation.Text);
				cmdUpdate.Parameters.Add("@phone",txtPhone.Text);
				cmdUpdate.Parameters.Add("@email",txtEMail.Text);
				cmdUpdate.Parameters.Add("@ConnectingDevice",txtConnectingDevice.Text);
				cmdUpdate.Parameters.Add("@DeviceType",txtDeviceType.Text);
				cmdUpdate.Parameters.Add("@cpu",txtCPU.Text);
				cmdUpdate.Parameters.Add("@mem",txtMEM.Text);
				cmdUpdate.Parameters.Add("@harddisk",txtHardDisk.Text);
				cmdUpdate.Parameters.Add("@cd",txtCD.Text);
				cmdUpdate.Parameters.Add("@monitor",txtMonitor.Text);
				cmdUpdate.Parameters.Add("@NetworkInterface",txtNetworkInterface.Text);
				cmdUpdate.Parameters.Add("@os",txtOS.Text);
				cmdUpdate.Parameters.Add("@ip",ip == null ? "" : ip);
				try
				{
					cmdUpdate.ExecuteNonQuery();
				}
				catch(Exception e2)
				{
					output.Text = e2.Message + cmdUpdate.CommandText;
				}
			}
			else
			{
				dr.Close();
				// Here ip is the first column, so its parameter is added first and the rest follow
				// the column list.
				OleDbCommand cmdInsert = new OleDbCommand("insert into ipinfo (ip,[state],[dns],[mac],[description],[user],location,phone,email,ConnectingDevice,DeviceType,cpu,mem,harddisk,cd,monitor,NetworkInterface,os) values(@ip,@state,@dns,@mac,@description,@user,@location,@phone,@email,@ConnectingDevice,@DeviceType,@cpu,@mem,@harddisk,@cd,@monitor,@NetworkInterface,@os)",conn);
				cmdInsert.Parameters.Add("@ip",ip);
				cmdInsert.Parameters.Add("@state",ddlState.SelectedValue);
				cmdInsert.Parameters.Add("@dns",txtDns.Text);
				cmdInsert.Parameters.Add("@mac",txtMac.Text);
				cmdInsert.Parameters.Add("@description",txtDescription.Text);
				cmdInsert.Parameters.Add("@user",txtUser.Text);
				
				cmdInsert.Parameters.Add("@location",txtLocation.Text);
				cmdInsert.Parameters.Add("@phone",txtPhone.Text);
				cmdInsert.Parameters.Add("@email",txtEMail.Text);
				cmdInsert.Parameters.Add("@ConnectingDevice",txtConnectingDevice.Text);
				cmdInsert.Parameters.Add("@DeviceType",txtDeviceType.Text);
				cmdInsert.Parameters.Add("@cpu",txtCPU.Text);
				cmdInsert.Parameters.Add("@mem",txtMEM.Text);
				cmdInsert.Parameters.Add("@harddisk",txtHardDisk.Text);
				cmdInsert.Parameters.Add("@cd",txtCD.Text);
				cmdInsert.Parameters.Add("@monitor",txtMonitor.Text);
				cmdInsert.Parameters.Add("@NetworkInterface",txtNetworkInterface.Text);
				cmdInsert.Parameters.Add("@os",txtOS.Text);
				try
				{
					cmdInsert.ExecuteNonQuery();
				}
				catch(Exception e2)
				{
					output.Text = e2.Message + cmdInsert.CommandText;
				}
			}
			// Reached after either branch, including when a database error was caught and written
			// to output.
			conn.Close();
		}

		/// <summary>
		/// Deletes the row for ip, then blanks every field and sets the state list back to "0"
		/// whether or not the delete succeeded; an error message stays in output.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			OleDbCommand cmd = new OleDbCommand("delete from ipinfo where ip = @ip",conn);
			cmd.Parameters.Add("@ip",ip == null ? "" : ip);
			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
			}
			catch(Exception e2)
			{
				output.Text = e2.Message; 
			}
			finally
			{
				conn.Close();
			}
			//清空现有文本
			txtDns.Text = "";
			txtMac.Text = "";
			txtDescription.Text = "";
			ddlState.SelectedValue = "0";
			txtUser.Text = "";
			
			txtLocation.Text = "";
			txtPhone.Text = "";
			txtEMail.Text = "";
			txtConnectingDevice.Text = "";
			txtDeviceType.Text = "";
			txtCPU.Text = "";
			txtMEM.Text = "";
			txtHardDisk.Text = "";
			txtCD.Text = "";
			txtMonitor.Text = "";
			txtNetworkInterface.Text = "";
			txtOS.Text = "";
		}

	}
}
