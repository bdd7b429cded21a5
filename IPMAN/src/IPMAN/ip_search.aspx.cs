/*
 * Searches the ipinfo table for a keyword across fifteen text columns with LIKE, adding an exact
 * numeric match when the keyword is a dotted IP address, and binds the rows to a DataGrid whose
 * rows can be edited and written back. Page_Init localizes captions, Page_Load creates the
 * connection the later event handlers use, and the search runs from the text box's change event.
 * Edit, cancel and update each end by calling Search, since the grid reflects EditItemIndex only
 * after it is bound again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Resources;
using System.Text;

namespace IPMAN
{
	public class ip_search : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.DataGrid resultGrid;
		protected System.Web.UI.WebControls.Label labResult;
		protected System.Web.UI.WebControls.TextBox txtContent;
		protected System.Web.UI.WebControls.Label labTitle;
		private OleDbConnection conn = null;
		protected ResourceManager rm = null;        
#region Page method

		private void Page_Init(object sender, System.EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null)
			{
				Thread.CurrentThread.CurrentCulture=System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread.CurrentUICulture=Thread.CurrentThread.CurrentCulture;
			}

			rm=(ResourceManager)Application["RM"];
			if(rm==null)
				return;

			// Columns 0, 1 and 3 get localized headers; column 2 keeps the header from markup.
			labTitle.Text=rm.GetString("searchip");
			btnSearch.Text=rm.GetString("search");
			resultGrid.Columns[0].HeaderText=rm.GetString("ipaddress");
			resultGrid.Columns[1].HeaderText=rm.GetString("ipinfo_state");
			resultGrid.Columns[3].HeaderText=rm.GetString("description");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Created on every request, postbacks included, because the handlers that use it run
			// after Load.
			conn = new OleDbConnection ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]));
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
			this.txtContent.TextChanged += new System.EventHandler(this.txtContent_TextChanged);
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.resultGrid.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.resultGrid_CancelCommand);
			this.resultGrid.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.resultGrid_EditCommand);
			this.resultGrid.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.resultGrid_UpdateCommand);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion

#endregion
#region data operation
		private void btnSearch_Click(object sender, System.EventArgs e)
		{
            
		}

		private void Search()
		{
			// An empty keyword shows a fixed prompt and hides the grid without querying.
			if(txtContent.Text=="")
			{
				labResult.Text="请输入要查询的关键词，可以为IP地址，也可为MAC地址、主机名（DNS）、描述等。";
				resultGrid.Visible=false;

				return;
			}

			string strKeyWord=txtContent.Text;

			StringBuilder sql=new StringBuilder(400);

			sql.Append("SELECT * from ipinfo where");
			sql.Append(" mac like ? ");
			sql.Append(" or dns like ? ");
			sql.Append(" or description like ? ");
			sql.Append(" or user like ? ");
			sql.Append(" or location like ? ");
			sql.Append(" or phone like ? ");
			sql.Append(" or email like ? ");
			sql.Append(" or ConnectingDevice like ? ");
			sql.Append(" or cpu like ? ");
			sql.Append(" or mem like ? ");
			sql.Append(" or harddisk like ? ");
			sql.Append(" or cd like ? ");
			sql.Append(" or monitor like ? ");
			sql.Append(" or NetworkInterface like ? ");
			sql.Append(" or os like ? ");

			bool isDotIp=false;

			
			if(Obsaza.IpAddr.IsValidDotIp(strKeyWord))
			{
				// The numeric form of a valid address is appended as literal text, so the LIKE
				// placeholders stay the only parameters.
				sql.Append(" or ip=" + Obsaza.IpAddr.dotIp2intIp(strKeyWord).ToString());
				isDotIp=true;
			}
			
			OleDbDataAdapter ipinfoAdapter = new OleDbDataAdapter(sql.ToString(), conn);
			// Fifteen parameters match the fifteen LIKE placeholders; OleDb binds them by
			// position. Each gets %keyword%, so keyword pc matches any field containing pc.
			for(int k=0;k<15;k++)
				ipinfoAdapter.SelectCommand.Parameters.AddWithValue("@keyword"+k.ToString(),"%"+strKeyWord+"%");
			DataSet set=new DataSet();
			ipinfoAdapter.Fill(set,"ipinfo");

			//如果是合法的IP地址，且在数据库里找不到记录，则在Grid中显示那个IP地址为空闲状态
			if(isDotIp && set.Tables["ipinfo"].DefaultView.Count==0)
			{
				// One-row table with just the four filled columns; state 0 is the code
				// GetStatePicture shows as Idle.
				DataTable newDataTable=new DataTable();
				newDataTable.Columns.Add(new DataColumn("IP", typeof(long)));
				newDataTable.Columns.Add(new DataColumn("state", typeof(Byte)));
				newDataTable.Columns.Add(new DataColumn("DNS", typeof(string)));
				newDataTable.Columns.Add(new DataColumn("Description", typeof(string)));
			
				DataRow newRow=newDataTable.NewRow();
				newRow[0]=Obsaza.IpAddr.dotIp2intIp(strKeyWord);
				newRow[1]=0;
				newRow[2]="";
				newRow[3]="";

				newDataTable.Rows.Add(newRow);

				resultGrid.DataSource=new DataView(newDataTable);
				resultGrid.DataBind();
			}
			else
			{
				resultGrid.DataSource=set.Tables["ipinfo"].DefaultView;
				resultGrid.DataBind();
			}
			
			resultGrid.Visible=true;

			if(rm!=null)
				labResult.Text=rm.GetString("find")+"&nbsp;<b>"+resultGrid.Items.Count+"</b>&nbsp;"+rm.GetString("records")+".";
			else
				labResult.Text="Find <b>"+resultGrid.Items.Count+"</b> Redords：";
		}

		private void txtContent_TextChanged(object sender, System.EventArgs e)
		{
			Search();
		}
		#endregion

#region DataGrid Events
		private void resultGrid_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Search rereads the same keyword and rebinds so this row renders in edit mode.
			resultGrid.EditItemIndex=e.Item.ItemIndex;
			Search();
		}
		
		private void resultGrid_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			resultGrid.EditItemIndex=-1;
			Search();
		}
		
		private void resultGrid_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{			
			// Parameters are bound by position, so they are added below in statement order, with
			// the key last.
			string strUpdate="update [IpAddr] set state=@state,mac=@mac,dns=@dns,description = @Description where ip=@ip";

			OleDbCommand objCommand = new OleDbCommand(strUpdate,conn);

			// Edit controls are read by cell index: cell 0 holds the state drop-down, cells 2 to 4
			// the MAC, DNS and description boxes.
			objCommand.Parameters.Add("@state",((DropDownList)e.Item.Cells[0].Controls[0]).SelectedValue);
			objCommand.Parameters.Add("@mac",((TextBox)e.Item.Cells[2].Controls[0]).Text);
			objCommand.Parameters.Add("@dns",((TextBox)e.Item.Cells[3].Controls[0]).Text);
			objCommand.Parameters.Add("@description",((TextBox)e.Item.Cells[4].Controls[0]).Text);
			objCommand.Parameters.Add("@ip",resultGrid.DataKeys[e.Item.ItemIndex]);

			objCommand.Connection.Open();
			try{
				objCommand.ExecuteNonQuery();
				resultGrid.EditItemIndex=-1;
			}catch(Exception exc)
			{	
				// The row stays in edit with what was typed, and the error is shown.
				labResult.Text=exc.Message;
				return;
			}
			finally
			{
				// Also runs on the early return above, so the connection is closed after a failure
				// too.
				objCommand.Connection.Close();
			}
			
			// Reached only after a successful update, rebinding with EditItemIndex -1.
			Search();
		}
		#endregion

		/// <summary>
		/// Returns a text label for a state code: without the shared ResourceManager, 0, 1 and 2
		/// map to Idle, Used and Reserved and other codes to an empty string; otherwise it looks up
		/// state plus the number, e.g. state1.
		/// </summary>
		public string GetStatePicture(byte nState)
		{
			ResourceManager rm=(ResourceManager)Application["RM"];
			if(rm==null)
			{
				switch(nState)
				{
					case 0:
						return "Idle";
					case 1:
						return "Used";
					case 2:
						return "Reserved";
					default:
						return "";
				}
			}

			return rm.GetString("state"+nState.ToString());
		}
	}
}
