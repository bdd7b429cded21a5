/*
 * Renders the whole subnet hierarchy on each request as one HTML table in labSubnetMap.
 * DrawSubnetTree loads every subnet row, ordered by start address, into a single DataView and
 * starts DrawChildSubnetRows at pid "0". That method writes each row, then recurses into its
 * children before the next sibling, so every block is followed by its descendants, indented one
 * step per level and linked to subnet.aspx.
 */
namespace IPMAN
{
	using System.Collections;
	using System.Text;
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Obsaza;
	using System.Data.OleDb;
	using System.Threading; //for multiple language support
	using System.Globalization;//for multiple language support
	using System.Resources;//for multiple language support

	/// <summary>
	/// subnetmap 的摘要说明。
	/// </summary>
	public class subnetmap : System.Web.UI.Page
	{
		private System.Data.OleDb.OleDbConnection conn = null;
		protected System.Web.UI.WebControls.Label labSubnetMap;

		protected System.Web.UI.WebControls.Label labTitle;
		protected ResourceManager rm=null;
		/// <summary>
		/// English header texts, replaced from rm in Page_Init when a resource manager exists.
		/// </summary>
		private string sIpRange="IP Range";
		private string sDescription="Description";

		/// <summary>
		/// The culture is set before the resource lookups below, so they return the language named
		/// in the cookie.
		/// </summary>
		private void Page_Init(object sender, EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null)
			{
			
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread .CurrentUICulture =Thread.CurrentThread.CurrentCulture;
			}
			rm=(ResourceManager)Application["RM"];
			if(rm!=null)
			{
				labTitle.Text =rm.GetString("submetmap_netmap");
				sIpRange=rm.GetString("iprange");
				sDescription=rm.GetString("description");
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The connection is not opened here; the adapter's Fill opens and closes it.
			conn=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;"+"Data Source="+Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings ["DBFile"]));

			//draw treeview.
			
			DrawSubnetTree();
			
		}

		private void DrawSubnetTree()
		{
			OleDbDataAdapter myCommand = new OleDbDataAdapter("Select * from [subnet] order by [startip] asc",conn);
			DataSet myDS = new  DataSet();
			myCommand.Fill(myDS,"subnet");
			DataView subnetView = new DataView(myDS.Tables["subnet"]);
			StringBuilder tableContent=new StringBuilder(2048);
			tableContent.Append("<table width=500 border=1 rules='none' style='width:100%;border-collapse:collapse;'><tr bgcolor=#F6F6f6 class='table_header'><td align=center><b>"+sIpRange+"</b></td><td align=center><b>"+sDescription+"</b></td></tr>");
			DrawChildSubnetRows(subnetView,"0",tableContent,0);
			tableContent.Append("</table>");
			labSubnetMap.Text = tableContent.ToString() ;
		}

		/// <summary>
		/// Each call re-filters the shared view to the children of subnetId. Their values are
		/// copied into lists first, because the recursive call for each child changes the filter.
		/// Example: for root A with child B, this writes A, recurses to write B at indent 1, then
		/// moves on to A's next sibling.
		/// </summary>
		private void DrawChildSubnetRows(DataView subnetView , string subnetId,StringBuilder strBuilder,int indent)
		{
			subnetView.RowFilter="[PID] = "+subnetId;
			int rowCount =subnetView.Count;
			if(rowCount>0)
			{
				ArrayList al_id=new ArrayList(rowCount);
				ArrayList al_startip=new ArrayList(rowCount);
				ArrayList al_endip=new ArrayList(rowCount);
				ArrayList al_desc=new ArrayList(rowCount);

				for(int i=0;i<rowCount;i++)
				{
			
					al_id.Add(subnetView[i]["id"]);
					al_startip.Add(IpAddr.intIp2dotIp(Int64.Parse(subnetView[i]["StartIp"].ToString())));
					al_endip.Add(IpAddr.intIp2dotIp(Int64.Parse(subnetView[i]["EndIp"].ToString())));				
					al_desc.Add(subnetView[i]["Description"]);
				}

				for (int j = 0; j < rowCount; j++)
				{

					strBuilder.Append("<tr><td>");
					for(int i=0;i<indent;i++)
					{
						// Each nesting level adds eight non-breaking spaces before the range link.
						strBuilder.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
					}
					strBuilder.Append("<a href=subnet.aspx?id="+al_id[j].ToString()+" >");
					strBuilder.Append(al_startip[j].ToString()+"~"+al_endip[j].ToString());
					strBuilder.Append("</a>");

					strBuilder.Append("</td><td>");
					// The description is HTML-encoded, while the addresses are built from integer
					// conversion.
					strBuilder.Append(HttpUtility.HtmlEncode(al_desc[j].ToString()));
					strBuilder.Append(" </td></tr>");

					DrawChildSubnetRows(subnetView,al_id[j].ToString(),strBuilder,indent+1);
				}
				al_id.Clear();
				al_startip.Clear();
				al_endip.Clear();
				al_desc.Clear();
			}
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
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion
}
}
