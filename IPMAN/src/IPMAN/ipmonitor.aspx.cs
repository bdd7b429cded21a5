/*
 * Lists the rows of the IpMonitor table in a grid and, for a logged-in session, lets the user add
 * an address, delete a row or reset the counters of every row. Page_Init sets the culture and
 * captions. Page_Load creates the connection and, on first load, decides which editing controls to
 * show and binds the grid; later postbacks from a session that is not logged in are redirected.
 * Each handler opens the shared connection, runs its statement, rebinds through BindData on
 * success and closes the connection in finally, writing any error to output.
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
	/// IpMonitor 的摘要说明。
	/// </summary>
	public class IpMonitor : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid ipMonitorGrid;
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.TextBox txtIp;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.RegularExpressionValidator validatorIp;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.HtmlControls.HtmlTable tableAddIp;
		protected System.Web.UI.WebControls.Button btnReset;
		protected System.Web.UI.WebControls.Label labTitle;
		protected System.Web.UI.WebControls.Label labRefresh;
		protected System.Web.UI.WebControls.Label labAddMonitorIp;
		protected System.Web.UI.WebControls.Label labIpAddr;
		protected System.Web.UI.WebControls.Label labDescription;
		private OleDbConnection conn = null;
		protected ResourceManager rm = null;

		private void Page_Init(object sender, EventArgs e)
		{
			//语言支持
			if(Request.Cookies.Get("language") != null)
			{
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			}
			rm = (ResourceManager)Application["RM"];
			if(rm == null)	return;

			labTitle.Text = rm.GetString("ipmonitor");
			labRefresh.Text = rm.GetString("refresh");
			// The column indexes assume the grid layout in the markup, with columns 1 to 5 holding
			// these values and column 6 being the one shown only to logged-in users.
			ipMonitorGrid.Columns[1].HeaderText = rm.GetString("ipaddress");
			ipMonitorGrid.Columns[2].HeaderText = rm.GetString("description");
			ipMonitorGrid.Columns[3].HeaderText = rm.GetString("testtimes");
			ipMonitorGrid.Columns[4].HeaderText = rm.GetString("responsetimes");
			ipMonitorGrid.Columns[5].HeaderText = rm.GetString("lastresponse");
			labAddMonitorIp.Text = rm.GetString("addmonitorip");
			labIpAddr.Text = rm.GetString("ipaddress");
			labDescription.Text = rm.GetString("description");
			
			btnReset.Text = rm.GetString("btnResetCounter");
			btnAdd.Text = rm.GetString("add");
		}

		private void Page_Load(object sender, EventArgs e)
		{
			conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]));
			output.Text = "";	//清除前次输出信息

			if(!this.Page.IsPostBack)
			{
				if(Session["logined"] != null && Session["logined"].ToString() == "TRUE")
				{
					ipMonitorGrid.Columns[6].Visible = true;
					tableAddIp.Visible = true;
					btnReset.Visible = true;
				}
				else
				{
					ipMonitorGrid.Columns[6].Visible = false;
					tableAddIp.Visible = false;
					btnReset.Visible = false;
				}
				// Bound only on first load; on postbacks the grid restores its rows and DataKeys
				// from view state, and each handler rebinds after a change.
				BindData();
			}
			else if(Session["logined"] == null || Session["logined"].ToString() != "TRUE")
			{
				Response.Redirect("authen_err.aspx");
			}
		}

		/// <summary>
		/// When the connection is closed, the data adapter opens it and closes it again; when a
		/// handler has already opened it, the adapter leaves it open. This lets BindData work from
		/// both places.
		/// </summary>
		private void BindData()
		{
			OleDbDataAdapter cmd = new OleDbDataAdapter("Select * from IpMonitor order by ip",conn);
			DataSet ds = new DataSet();
			cmd.Fill(ds,"IpMonitor");
			ipMonitorGrid.DataSource = ds.Tables["IpMonitor"].DefaultView;
			ipMonitorGrid.DataBind();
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
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			this.ipMonitorGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.ipMonitorGrid_DeleteCommand);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			RequiredFieldValidator1.Visible = true;	//强制检查，确保验证正常
			// The typed address passes through IpAddr.dotIp2intIp and is written as that value's
			// string; only the description goes in as a parameter.
			string strInsert = "Insert into IpMonitor (ip,description) values(" + IpAddr.dotIp2intIp(txtIp.Text).ToString() + ",@description)";
			OleDbCommand cmd = new OleDbCommand(strInsert,conn);
			cmd.Parameters.Add("@description",txtDescription.Text);
			try
			{
				//执行插入
				conn.Open();
				cmd.ExecuteNonQuery();
				txtIp.Text = "";
				txtDescription.Text = "";
				BindData();
			}
			catch(Exception e2)
			{
				output.Text = e2.Message; 
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// DataKeys is indexed by the row's position in the grid, so the grid's key field must be
		/// the id column that the WHERE clause matches.
		/// </summary>
		private void ipMonitorGrid_DeleteCommand(object source, DataGridCommandEventArgs e)
		{
			//删除
			OleDbCommand cmd = new OleDbCommand("Delete from IpMonitor where id=" + ipMonitorGrid.DataKeys[e.Item.ItemIndex].ToString(),conn);
			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				BindData();
			}
			catch(Exception e2)
			{
				output.Text = e2.Message; 
			}
			finally
			{
				conn.Close();
			}
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			RequiredFieldValidator1.Visible = false; //取消强制
			// There is no WHERE clause, so every monitored row gets state and both counters set to
			// zero and its last response cleared.
			string strUpdate = "update ipmonitor set state=0,pingcount=0,responsecount=0,lastresponse=null";
			OleDbCommand cmd = new OleDbCommand(strUpdate,conn);
			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				BindData();
			}
			catch(Exception e2)
			{
				output.Text = e2.Message;
			}
			finally
			{
				conn.Close();
			}
		}
	}
}
