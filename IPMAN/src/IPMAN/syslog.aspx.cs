/*
 * Shows stored syslog records in a grid and lets the user filter them by source, facility and
 * level; a logged-in session can also delete records older than a chosen number of days. Page_Init
 * localizes captions and grid headers from Application["RM"]. Page_Load builds a new connection on
 * every request from the DBFile app setting, and every later handler uses that connection. On the
 * first request it fills the source list and the unfiltered grid; after that, the grid is rebuilt
 * only by the filter and delete handlers.
 */
namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	/// <summary>
	///		Syslog 的摘要说明。
	/// </summary>
	public class Syslog : System.Web.UI.Page
	{
		protected System.Data.OleDb.OleDbConnection conn = null;
		protected System.Web.UI.WebControls.Label labTitle;

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid syslogGrid;
		protected System.Web.UI.WebControls.DropDownList ddlFacility;
		protected System.Web.UI.WebControls.DropDownList ddlLevel;
		protected System.Web.UI.WebControls.Label labSource1;
		protected System.Web.UI.WebControls.Label labFacility1;
		protected System.Web.UI.WebControls.Label labLevel1;
		protected System.Web.UI.WebControls.DropDownList ddlSource;
		protected System.Web.UI.WebControls.Button btnFilter;
		protected System.Web.UI.WebControls.Label labClearData;
		protected System.Web.UI.WebControls.Button btnClearData;
		protected System.Web.UI.WebControls.DropDownList ddlDay;
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Label labDaysBefore;
		protected System.Resources.ResourceManager rm = null;

		private void Page_Init(object sender, System.EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null)
			{
				System.Threading.Thread.CurrentThread.CurrentCulture= System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			rm = (System.Resources.ResourceManager) Application["RM"];
			if(rm == null) return;

			// 初始化语言
			labTitle.Text = rm.GetString("syslog_title");
			labSource1.Text = rm.GetString("syslog_source");
			labFacility1.Text = rm.GetString("syslog_facility");
			labLevel1.Text = rm.GetString("syslog_level");
			btnFilter.Text = rm.GetString("syslog_filter");

			

			// Column 0 keeps its markup header. Columns 1 to 4 must exist in the grid markup, or
			// these lines throw.
			syslogGrid.Columns[1].HeaderText = rm.GetString("syslog_source");		
			syslogGrid.Columns[2].HeaderText = rm.GetString("syslog_facility");		
			syslogGrid.Columns[3].HeaderText = rm.GetString("syslog_level");		
			syslogGrid.Columns[4].HeaderText = rm.GetString("syslog_message");		


			labClearData.Text = rm.GetString("syslog_cleardata");
			labDaysBefore.Text = rm.GetString("syslog_daysbefore");
			btnClearData.Text = rm.GetString("syslog_execute");



		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + 
				"Data Source="+Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]) );
			// Cleared on every request, so an error from an earlier delete is not shown again.
			output.Text="";

			// The list and grid are bound only on the first request; postbacks do not rebind them
			// here.
			if( !Page.IsPostBack )
			{
				BindSourceList();
				BindData();

				#region 首先判断是否为管理员。如果是管理员的话，就显示出数据库清毒条目
				// 首先判断是否为管理员
                if(Session["logined"]!=null && Session["logined"].ToString() == "TRUE")
				{
					// Make components visible
					labClearData.Visible=true;
					labDaysBefore.Visible=true;
					btnClearData.Visible=true;
					ddlDay.Visible=true;
				}
				else
				{
					// Make components invisible
					labClearData.Visible=false;
					labDaysBefore.Visible=false;
					btnClearData.Visible=false;
					ddlDay.Visible=false;
				}
				#endregion

			}

		}

		#region 绑定DataGrid
		private void BindData()
		{
			// Reads every row, newest recvtime first; the adapter opens and closes the connection
			// itself.
			OleDbDataAdapter myCommand = new OleDbDataAdapter("Select * from logdata order by recvtime desc", conn);  
			
			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet, "logdata");
			syslogGrid.DataSource = myDataSet.Tables["logdata"].DefaultView;
			syslogGrid.DataBind();			
		}
		#endregion

		#region 绑定Source 下拉菜单
		private void BindSourceList()
		{
			OleDbDataAdapter myCommand = new OleDbDataAdapter("Select distinct(source) from logdata order by source", conn);  
			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet, "logdata");
			ddlSource.DataSource = myDataSet.Tables["logdata"].DefaultView;
			ddlSource.DataTextField="source";
			ddlSource.DataValueField = "source";
			ddlSource.DataBind();
			// Inserted after binding so the "ALL" entry sits at index 0; btnFilter_Click skips the
			// source condition for that value.
			ddlSource.Items.Insert(0,new ListItem("--All--","ALL"));
		}
		#endregion
		#region Iniliaze Components
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnClearData.Click += new System.EventHandler(this.btnClearData_Click);
			this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion

		#region 按钮回调函数

		private void btnFilter_Click(object sender, System.EventArgs e)
		{
			// 在这里生成SQL语句
			System.Text.StringBuilder sbQuery = new System.Text.StringBuilder();
			OleDbCommand cmdQuery = new OleDbCommand();
			// "where 1=1" lets every optional condition start with " and", whether or not another
			// condition came before it.
			sbQuery.Append("Select * from logdata where 1=1 ");
			if(ddlSource.SelectedValue!="ALL")
			{
				// OleDb placeholders are positional, not matched by name, so each parameter must
				// be added in the same order as its "?" appears in the text.
				sbQuery.Append(" and source = ? ");
				cmdQuery.Parameters.Add(new OleDbParameter("@source", ddlSource.SelectedValue));
			}
			// "-1" is the no-filter value for facility and level; any other value must parse as an
			// integer, or int.Parse throws. For example, source ALL, facility 4 and level -1
			// produce one placeholder and one parameter.
			if(ddlFacility.SelectedValue!="-1")
			{
				sbQuery.Append(" and facility=?");
				cmdQuery.Parameters.Add(new OleDbParameter("@facility", int.Parse(ddlFacility.SelectedValue)));
			}
			if(ddlLevel.SelectedValue!="-1")
			{
				sbQuery.Append(" and level=?");
				cmdQuery.Parameters.Add(new OleDbParameter("@level", int.Parse(ddlLevel.SelectedValue)));
			}
			sbQuery.Append(" order by recvtime desc");

			cmdQuery.CommandText = sbQuery.ToString();
			cmdQuery.Connection = conn;
			OleDbDataAdapter myCommand = new OleDbDataAdapter(cmdQuery);  
			
			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet, "logdata");

			syslogGrid.DataSource = myDataSet.Tables["logdata"].DefaultView;
			syslogGrid.DataBind();
		}

		private void btnClearData_Click(object sender, System.EventArgs e)
		{
			// Repeats the session check from Page_Load, so the delete runs only for a logged-in
			// session, whatever the controls' visibility.
			if(Session["logined"]==null || Session["logined"].ToString() != "TRUE")
			{
				return;
			}
			// The cutoff is now minus the chosen number of days. With 7, rows received more than 7
			// days before this moment are deleted.
			System.DateTime tNow = DateTime.Now - new System.TimeSpan(int.Parse(ddlDay.SelectedValue),0,0,0,0);
			string strQuery="delete from [logdata] where recvtime < ?";

			OleDbCommand  myCommand = new OleDbCommand (strQuery, conn);
			OleDbParameter paramTime = new OleDbParameter("@recvtime", OleDbType.Date);
			paramTime.Value = tNow;
			myCommand.Parameters.Add(paramTime);
			try
			{
				conn.Open();
				myCommand.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				// The error text shown in the output label includes the stack trace and the SQL.
				// The connection is still closed in the finally block.
				output.Text=ex.Message+ex.StackTrace+myCommand.CommandText;
			}
			finally
			{
				conn.Close();
			}
			// Rebinds the grid unfiltered. The source list is not rebound, so deleted sources stay
			// selectable until the next first request.
			BindData();
		}

		#endregion
	}
}
