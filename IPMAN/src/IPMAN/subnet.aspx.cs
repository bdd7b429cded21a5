/*
 * Shows one subnet's details and an HTML grid of its addresses, read from a Jet database file
 * through OleDb. Page_Init localises the labels from the application's ResourceManager. Page_Load
 * then takes the subnet id from the query string or the hidden field. FillSubnetInfo loads that
 * row into startIp and endIp, which FillPageList and DisplayIpTable both read, so it must run
 * before them. The display dropdown picks one of three views: a 64-address page of every address,
 * only addresses whose ipinfo state is non-zero, or addresses with no such row.
 */
namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Resources;
	using System.Threading;
	using Obsaza;
	using System.Text;
	using System.Configuration;
	using System.Globalization;

	/// <summary>
	///		Summary description for subnet.
	/// </summary>
	public class subnet : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Label labStartIp;
		protected System.Web.UI.WebControls.Label labEndIp;
		protected System.Web.UI.WebControls.Label labType;
		protected System.Web.UI.WebControls.Label labMask;
		protected System.Web.UI.WebControls.Label labIpNumber;
		protected System.Web.UI.WebControls.LinkButton lnkbtnEditSubnet;
		protected System.Web.UI.WebControls.DropDownList ddlToDisplay;
		protected System.Web.UI.WebControls.Label labStaticNetInfo;
		protected System.Web.UI.WebControls.Label labStaticIpList;
		protected System.Web.UI.WebControls.Label labStaticIpRange;
		protected System.Web.UI.WebControls.Label labStaticType;
		protected System.Web.UI.WebControls.Label labStaticMask;
		protected System.Web.UI.WebControls.Label labDescription;
		protected System.Web.UI.WebControls.Label labStaticIpNumber;
		protected System.Web.UI.WebControls.Label labStaticDescription;

		private OleDbConnection conn = null;
		private OleDbDataAdapter ipAdapter = null;
		private DataSet ipSet=null;
		/// <summary>
		/// Subnet row id, kept across postbacks through hidSubnetId; null when neither the query
		/// string nor the form supplies it.
		/// </summary>
		private string subnetId = null;
		protected ResourceManager rm = null;
		
		/// <summary>
		/// Addresses per grid page; FillPageList and DisplayIpTable both split the subnet into
		/// pages of this size.
		/// </summary>
		private int nPageSize = 64 ;
		/// <summary>
		/// Numeric first and last address of the subnet, set by FillSubnetInfo; both stay 0 if the
		/// row is missing or the load fails.
		/// </summary>
		private long startIp = 0;
		private long endIp = 0 ;
		private string ipstate0;
		private string ipstate1;
		private string ipstate2;
		private string ipstate3;
		private string strTitleIP;
		private string strTitleState;
		private string strTitleDns;
		private string strTitleDescription;

		protected System.Web.UI.WebControls.DropDownList ddlPage;
		protected System.Web.UI.WebControls.Label labIpGrid;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidSubnetId;

		private void Page_Init(object sender, System.EventArgs e)
		{
			// A language cookie sets the thread culture, which ResourceManager.GetString uses
			// below to pick localised strings.
			if (Request.Cookies.Get("language")!= null)
			{
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			}
			// English defaults, kept when Application["RM"] holds no ResourceManager.
			ipstate0 = "Avilable";
			ipstate1 = "Used";
			ipstate2 = "Resumed";
			ipstate3 = "Has Information";
			strTitleIP = "IP";
			strTitleState = "State";
			strTitleDns = "DNS/HostName";
			strTitleDescription = "Description";
			
			rm = (ResourceManager)Application["RM"];
			// Without a ResourceManager the static labels keep the text from the page markup.
			if ( rm == null ) return;
			labStaticNetInfo.Text = rm.GetString("netinfo");
			labStaticIpList.Text = rm.GetString("iplist");
			labStaticIpRange.Text = rm.GetString("iprange");
			labStaticType.Text = rm.GetString("type");
			labStaticMask.Text = rm.GetString("mask");
			labStaticIpNumber.Text = rm.GetString("ipnumber");
			labStaticDescription.Text = rm.GetString("description");
			// The display dropdown must have at least three items here.
			ddlToDisplay.Items[0].Text = rm.GetString("display0");
			ddlToDisplay.Items[1].Text = rm.GetString("display1");
			ddlToDisplay.Items[2].Text = rm.GetString("display2");
			lnkbtnEditSubnet.Text = "<img src='images/adminnet.gif' border=0>" + rm.GetString("manage");

			ipstate0 = rm.GetString("state0");
			ipstate1 = rm.GetString("state1");
			ipstate2 = rm.GetString("state2");
			ipstate3 = rm.GetString("state3");
			strTitleIP = rm.GetString("ipaddress");
			strTitleState = rm.GetString("ipinfo_state");
			strTitleDescription = rm.GetString("description");

		}

		
		// ----- Begin -----  Web Form Auto Generate Field  - Don't Modify !
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent hooks Page_Init to Init before base.OnInit raises that event, so
			// this order is what lets Page_Init run.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lnkbtnEditSubnet.Click += new EventHandler(this.lnkbtnEditSubnet_Click);
			this.ddlToDisplay.SelectedIndexChanged += new System.EventHandler(this.ddlToDisplay_SelectedIndexChanged);
			this.ddlPage.SelectedIndexChanged += new EventHandler(this.ddlPage_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion
		// ----- End -----  Web Form Auto Generate Field  - Don't Modify !

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A link brings the id in the query string; on postback it returns through the hidden
			// field, which the Request indexer also finds among form values.
			if (Request["id"]!=null)
			{
				subnetId=Request["id"];
				hidSubnetId.Value=subnetId;
			}
			else
			{
				subnetId=Request["hidSubnetId"];
				hidSubnetId.Value=subnetId;
			}

			// The database path comes from the DBFile app setting, mapped to a physical path. The
			// connection is opened and closed around each query.
			conn  = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(ConfigurationSettings.AppSettings["DBFile"]));
			output.Text = "";
			// Runs even without an id. int.Parse then throws inside it, and its catch writes the
			// error, which the null-id branch below replaces with a fixed message.
			FillSubnetInfo();
			// The manage link is shown only when the session value logined is the string TRUE.
			if (Session["logined"]!=null && Session["logined"].ToString()=="TRUE")
				lnkbtnEditSubnet.Visible=true;
			else
				lnkbtnEditSubnet.Visible=false;
			if (subnetId != null)
			{
				
				FillPageList();
				DisplayIpTable();
			}
			else
			{
				output.Text = "未指定ID";
			}

		}

		/// <summary>
		/// Fills the page dropdown with up to 20 pages (ipBlock) at a time, plus entries that step
		/// to the previous or next block. Example: 2000 addresses give pageCount (2000+63)/64 = 32
		/// and maxpagenumber 32/20+1 = 2. A posted page 25 gives block 1: a previous entry with
		/// value 19 (back in block 0), then pages 20 to 31, and no next entry because j ends at 32.
		/// </summary>
		private void FillPageList()
		{
			ddlPage.Items.Clear();

			int firstItem;
			// The page index is read from the posted form value because the dropdown items are
			// cleared above.
			if (Request["ddlPage"]==null || Request["ddlPage"]=="")
			{
				firstItem=0;
			}
			else
			{
				firstItem = int.Parse(Request["ddlPage"]);
			}

			int ipBlock = 20 ;
			int pagenumber = firstItem/ipBlock;
			
			long ipnumber=endIp-startIp+1;
			// Rounds up to whole pages: 256 addresses give (256+63)/64 = 4.
			int pageCount = (int)((ipnumber+nPageSize-1)/nPageSize);
			int maxpagenumber = pageCount/ipBlock + 1 ;

			ListItem firstPage;
			if (pagenumber>0)
			{
				firstPage=new ListItem("[" + pagenumber.ToString() + "/" + maxpagenumber.ToString() +"]—←←—",(pagenumber*ipBlock - 1).ToString()) ; 
				ddlPage.Items.Add(firstPage);
			}

			int j=0;

			// pageCount is zero only when endIp is below startIp; a single entry then shows the
			// raw range.
			if (pageCount==0)
			{
				ListItem page0 = new ListItem(Obsaza.IpAddr.intIp2dotIp(startIp) + "——" + Obsaza.IpAddr.intIp2dotIp(endIp),"0");
				ddlPage.Items.Add(page0) ; 
			}
			else
			{
				j=pagenumber*ipBlock;
				for (;j<pageCount && j<(pagenumber+1)*ipBlock;j++)
				{
					// Clamps a page to endIp: a 100-address range ends page 1 at startIp+99 rather
					// than startIp+127.
					long jEndIp=startIp+(j+1)*nPageSize-1;
					if (jEndIp>endIp)
					{
						jEndIp=endIp;
					}
					ListItem page=new ListItem(Obsaza.IpAddr.intIp2dotIp(startIp+j*nPageSize) + "——" + Obsaza.IpAddr.intIp2dotIp(jEndIp),j.ToString()) ; 
					ddlPage.Items.Add(page);
				}
			}

			// j stops at the block's end or at pageCount; if pages remain, the next entry points
			// at the first page of the next block.
			if (j < pageCount)
			{
				ListItem nextpage;
				nextpage=new ListItem("—→→—   [" + (pagenumber+2).ToString() + "/"+maxpagenumber.ToString()+"]",j.ToString() ) ; 
				ddlPage.Items.Add(nextpage);
			}

			// Only the all-addresses view is paged.
			if (ddlToDisplay.SelectedValue=="0")
				ddlPage.Visible = true;
			else
				ddlPage.Visible = false;

			// The posted value must match one of the items just added, since setting SelectedValue
			// to an absent value throws.
			ddlPage.SelectedValue=firstItem.ToString();
		}

		/// <summary>
		/// Builds the grid as one HTML string in labIpGrid.
		/// </summary>
		private void DisplayIpTable()
		{
			
			try
			{
				// Page n starts n*64 addresses in: page 2 covers startIp+128 to startIp+191,
				// clamped to endIp.
				long startip = startIp + nPageSize * int.Parse(ddlPage.SelectedValue);
				long endip;
				if (startip + nPageSize - 1 > endIp)
					endip = endIp;
				else
					endip = startip + nPageSize - 1 ;
				string sql = null;
				// Only view 0 limits the query to the current page; views 1 and 2 read the whole
				// subnet.
				switch (ddlToDisplay.SelectedValue)
				{
					case "0" :
						sql = "Select * from ipinfo where ip>='" + startip.ToString() + "' and ip<='" + endip.ToString() + "' order by ip" ; 
						break;
					case "1" :
						sql = "Select * from ipinfo where ip>='" + startIp.ToString() + "' and ip<='" + endIp.ToString() + "' and not state=0 order by ip" ; 
						break;
					case "2" :
						sql = "Select * from ipinfo where ip>='" + startIp.ToString() + "' and ip<='" + endIp.ToString() + "' and not state=0 order by ip" ; 
						break;
					default :
						sql = "Select * from ipaddr where ip>='" + startIp.ToString() + "' and ip<='" + endIp.ToString() + "' order by ip" ; 
						break;
				}
				ipAdapter = new OleDbDataAdapter(sql,conn);
				ipSet = new DataSet();
				// Fill opens the closed connection itself and closes it when done.
				ipAdapter.Fill(ipSet,"IpInfo");

				StringBuilder strBuilder = new StringBuilder(2048);
				strBuilder.Append("<table cellspacing='0' cellpadding='1' rules='all' border='1' id='ipGrid' style='width:100%;border-collapse:collapse;'>");

				//Table Header
				strBuilder.Append("<tr>");
				strBuilder.Append("<td class=table_header width=120>"+ strTitleIP +"</td>");
				strBuilder.Append("<td class=table_header width=120>"+ strTitleState +"</td>");
				strBuilder.Append("<td class=table_header width=160>"+ strTitleDns +"</td>");
				strBuilder.Append("<td class=table_header width=300>"+ strTitleDescription +"</td>");
				strBuilder.Append("</tr>");

				
				if (ddlToDisplay.SelectedValue=="1")
				{
					// View 1 prints one row per stored record with a non-zero state.
					for (int i=0;i<ipSet.Tables["IpInfo"].DefaultView.Count;i++)
					{
						strBuilder.Append("<tr>");
						strBuilder.Append("<td><a href=ipinfo.aspx?ip=" + ipSet.Tables["IpInfo"].DefaultView[i]["ip"].ToString() + ">" + Obsaza.IpAddr.intIp2dotIp(long.Parse(ipSet.Tables["IpInfo"].DefaultView[i]["ip"].ToString())) + "</a></td>");
						// The State column is unboxed straight to byte, so it must be stored as a
						// byte type; otherwise the cast throws and the catch shows the error.
						strBuilder.Append("<td>" + GetStatePicture((byte)ipSet.Tables["IpInfo"].DefaultView[i]["State"]) + "</td>");
						strBuilder.Append("<td>" + HttpUtility.HtmlEncode(ipSet.Tables["IpInfo"].DefaultView[i]["dns"].ToString()) + "</td>");
						strBuilder.Append("<td>" + HttpUtility.HtmlEncode(ipSet.Tables["IpInfo"].DefaultView[i]["description"].ToString()) + "</td>");
						strBuilder.Append("</tr>");
					}
				}
				else if (ddlToDisplay.SelectedValue=="2")
				{
					int i=0;
					// View 2 walks at most the first 1001 addresses and prints only those without
					// a non-zero-state row. It skips each address equal to the next sorted result
					// row and advances i past it.
					long lastIp = (endIp > (startIp + 1000) ? startIp + 1000 : endIp);
					for (long iip = startIp;iip<=lastIp;iip++)
					{
						if (i<ipSet.Tables["IpInfo"].DefaultView.Count && ipSet.Tables["IpInfo"].DefaultView[i]["ip"].ToString()==iip.ToString())
						{
							i++;
							continue;
						}
						strBuilder.Append("<tr>");
						strBuilder.Append("<td><a href=ipinfo.aspx?ip=" + iip.ToString() + ">" + Obsaza.IpAddr.intIp2dotIp(iip) + "</a></td>");
						strBuilder.Append("<td></td>");
						strBuilder.Append("<td></td>");
						strBuilder.Append("<td></td>");
						strBuilder.Append("</tr>");

					}
				}
				else 
				{
					int i=0;
					for (long iip=startip;iip<=endip;iip++)
					{
				
						strBuilder.Append("<tr>");
						strBuilder.Append("<td><a href=ipinfo.aspx?ip=" + iip.ToString() + ">" + Obsaza.IpAddr.intIp2dotIp(iip) + "</a></td>");
						// The next stored row is used only when its ip equals the current address,
						// so the rows must come sorted by ip and lie within the page.
						if ( i < ipSet.Tables["IpInfo"].DefaultView.Count && ipSet.Tables["IpInfo"].DefaultView[i]["ip"].ToString()==iip.ToString())
						{
							strBuilder.Append("<td>" + GetStatePicture((byte)ipSet.Tables["IpInfo"].DefaultView[i]["State"]) + "</td>");
							strBuilder.Append("<td>" + HttpUtility.HtmlEncode(ipSet.Tables["IpInfo"].DefaultView[i]["dns"].ToString()) + "</td>");
							strBuilder.Append("<td>" + HttpUtility.HtmlEncode(ipSet.Tables["IpInfo"].DefaultView[i]["description"].ToString()) + "</td>");
							i++;
						}
						else
						{
							strBuilder.Append("<td></td>");
							strBuilder.Append("<td></td>");
							strBuilder.Append("<td></td>");
						}
						strBuilder.Append("</tr>");
					}
				}
				strBuilder.Append("</table>");
				labIpGrid.Text = strBuilder.ToString();
			}
			catch (Exception e)
			{
				// Errors go to the output label as message plus stack trace.
				output.Text = e.Message + e.StackTrace;
			}
			finally
			{
				conn.Close();
			}
		}

		
		/// <summary>
		/// OleDb binds ? placeholders by position, not by the parameter name.
		/// </summary>
		private void FillSubnetInfo()
		{
			try
			{
				// The address count is computed in the query and returned as ipnumber.
				OleDbCommand cmd = new OleDbCommand("Select *,endip-startip+1 as ipnumber from subnet where id = ?",conn);
				cmd.Parameters.Add("id", OleDbType.Integer).Value = int.Parse(subnetId);
				conn.Open();
				OleDbDataReader dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					startIp = long.Parse(dr["StartIp"].ToString());
					endIp = long.Parse(dr["EndIp"].ToString());
					labStartIp.Text = Obsaza.IpAddr.intIp2dotIp(startIp);
					labEndIp.Text = Obsaza.IpAddr.intIp2dotIp(endIp);
					// IsSubnet rows show a mask built from the mask column through IpAddr helpers;
					// plain ranges show an underscore.
					if (bool.Parse(dr["IsSubnet"].ToString()))
					{
						labType.Text = "Subnet";
						labMask.Text = Obsaza.IpAddr.intIp2dotIp(Obsaza.IpAddr.mask2IntIp(int.Parse(dr["mask"].ToString())));
					}
					else
					{
						labType.Text = "IP Range";
						labMask.Text = "_";
					}
					labDescription.Text = HttpUtility.HtmlEncode(dr["description"].ToString());
					labIpNumber.Text = dr["ipnumber"].ToString();
				}

			}
			catch (Exception e)
			{
				output.Text = e.Message + e.StackTrace;
			}
			finally
			{
				conn.Close();
			}
		}

		private void lnkbtnEditSubnet_Click(object sender, System.EventArgs e)
		{
			// The id is appended to the URL exactly as received.
			Response.Redirect("subnet_edit.aspx?id=" + subnetId);
		}
		
		/// <summary>
		/// Rebuilds the page list as well, because the view decides whether the page dropdown is
		/// visible.
		/// </summary>
		private void ddlToDisplay_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillPageList() ; 
			DisplayIpTable();
		}

		private void ddlPage_SelectedIndexChanged(object sender, EventArgs e)
		{
			DisplayIpTable();
		}
		
		/// <summary>
		/// Returns state text, not a picture. With a ResourceManager it looks up the string named
		/// "state" plus the number. Without one it returns English words for 0 to 2 and empty text
		/// for any other value.
		/// </summary>
		public string GetStatePicture(byte nState)
		{
			ResourceManager rm = (ResourceManager)Application["RM"];
			if ( rm == null )
			{
				switch (nState)
				{
					case 0 : return "Idle";
					case 1 : return "Used" ;
					case 2 : return "Reserved" ;
					default : return "";
				}
			}
			return rm.GetString("state" + nState.ToString());
		}


	}
}
