namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	/// <summary>
	///		usergroup 的摘要说明。
	/// </summary>
	public class usergroup : System.Web.UI.Page
	{
		#region Component initialization
		protected System.Data.OleDb.OleDbConnection conn = null;

		protected System.Web.UI.WebControls.DataGrid groupGrid;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.DataGrid Datagrid1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A new connection is built on every request, postbacks included, because page fields
			// do not survive between requests; DBFile is mapped relative to the application.
			conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + 
				"Data Source="+Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]) );
			
			if( !Page.IsPostBack )
			{
				// On postback the grid rebuilds its rows from view state, so the table is queried
				// only on first load.
				BindGroupData();
			}
		}

		private void BindGroupData()
		{
			// group is bracketed because it is an SQL keyword; the Tables lookup must use the same
			// bracketed name.
			OleDbDataAdapter myCommand = new OleDbDataAdapter("select * from [group]", conn);

			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet, "[group]");
			groupGrid.DataSource = myDataSet.Tables["[group]"].DefaultView;
			groupGrid.DataBind();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#endregion
	}
}
