/*
 * Lets a logged-in user add a top-level subnet over several postbacks: enter a start address and a
 * mask, compute the end address and the address count, review them on a confirmation panel, then
 * insert the row. Page_Init fills captions from the shared ResourceManager in application state.
 * Page_Load sends sessions without the login flag to authen_err.aspx. The button handlers pass
 * values forward in control text (labEndIp, labIpNum, the confirmation labels) because the page
 * object is rebuilt on every request, and the end address computed by btnComputeEndIp_Click is the
 * one btnConfirm_Click stores.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;
using Obsaza;

namespace IPMAN
{
	/// <summary>
	/// 手动添加一根子网
	/// </summary>
	public class AddRootSubnet : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnAddRootSubnet;
		protected System.Web.UI.WebControls.Label labIpNum;
		protected System.Web.UI.WebControls.Button btnComputeEndIp;
		protected System.Web.UI.WebControls.DropDownList ddlMask;
		protected System.Web.UI.WebControls.TextBox txtStartIp;
		protected System.Web.UI.WebControls.Panel panelInputForm;
		protected System.Web.UI.WebControls.Panel panelConfirm;
		protected System.Web.UI.WebControls.Button btnConfirm;
		protected System.Web.UI.WebControls.Button btnBack;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.Label labEndIp;
		protected System.Web.UI.WebControls.Label labEndIp1;
		protected System.Web.UI.WebControls.Label labIpNumber1;
		protected System.Web.UI.WebControls.Label labStartIp1;
		protected System.Web.UI.WebControls.Label labMask1;
		protected System.Web.UI.WebControls.Label labDescription1;
		protected System.Web.UI.WebControls.Panel pnlAddOver;
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Label labTitle;
		protected System.Web.UI.WebControls.Label labSStartIp;
		protected System.Web.UI.WebControls.Label labSMask;
		protected System.Web.UI.WebControls.Label labSEndIp;
		protected System.Web.UI.WebControls.Label labIpNumber;
		protected System.Web.UI.WebControls.Label labAddOver;
		protected System.Web.UI.WebControls.Label labSDescription;
		protected System.Web.UI.WebControls.Label labSStartIp1;
		protected System.Web.UI.WebControls.Label labSMask1;
		protected System.Web.UI.WebControls.Label labSEndIp1;
		protected System.Web.UI.WebControls.Label labSIpNumber1;
		protected System.Web.UI.WebControls.Label labSDescription1;
		protected System.Web.UI.WebControls.Label labConfirm;

		/// <summary>
		/// Taken from application state in Page_Init; when it is null the captions below are not
		/// set at all.
		/// </summary>
		protected System.Resources.ResourceManager rm = null;

		private void Page_Init(object sender, EventArgs e)
		{
			// The language cookie written by the index page sets both the formatting and UI
			// culture, so rm.GetString returns that language; without the cookie the thread keeps
			// its current culture.
			if(Request.Cookies.Get("language")!=null){
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			rm=(System.Resources.ResourceManager)Application["RM"];
			// Without a resource manager, initialization stops here and none of the captions are
			// assigned.
			if (rm==null) return;
			labTitle.Text=rm.GetString("addsubnet");

			labSStartIp.Text=rm.GetString("startaddress");
			labSEndIp.Text=rm.GetString("endaddress");
			labSMask.Text=rm.GetString("mask");
			labSDescription.Text=rm.GetString("description");
			labIpNumber.Text=rm.GetString("ipnumber");
			
			// The same captions again, for the confirmation panel's copy of the form.
			labSStartIp1.Text=rm.GetString("startaddress");
			labSEndIp1.Text=rm.GetString("endaddress");
			labSMask1.Text=rm.GetString("mask");
			labSDescription1.Text=rm.GetString("description");
			labIpNumber1.Text=rm.GetString("ipnumber");

			btnComputeEndIp.Text=rm.GetString("btnComputeEndIp");
			btnAddRootSubnet.Text=rm.GetString("next") + " >>";
			btnBack.Text="<<  " + rm.GetString("previous");
			labConfirm.Text=rm.GetString("labConfirm");
			labAddOver.Text=rm.GetString("labAddOver");
			btnConfirm.Text=rm.GetString("add");
		}
	
		private void Page_Load(object sender, EventArgs e)
		{
			// 验证身份
			if(Session["logined"]==null|| Session["logined"].ToString()!="TRUE") {
				// Redirect ends the response for any session whose flag is not the exact string
				// "TRUE" set by index.aspx's login, so no button handler runs for it.
				Response.Redirect("authen_err.aspx");
			}
			// Clears a message kept from the previous postback, so a message only shows for the
			// request that produced it.
			output.Text="";
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			btnComputeEndIp.Click += new System.EventHandler(this.btnComputeEndIp_Click);
			btnAddRootSubnet.Click += new System.EventHandler(this.btnAddRootSubnet_Click);
			btnBack.Click += new System.EventHandler(this.btnBack_Click);
			btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion

		/// <summary>
		/// Converts the typed dotted address to an integer and asks IpAddr for the end and start of
		/// the block for the selected mask value, which the count formula treats as a prefix
		/// length. Example: mask value 24 gives 2^(32-24) = 256 addresses in labIpNum.
		/// </summary>
		private void btnComputeEndIp_Click(object sender, System.EventArgs e)
		{
			//计算结束地址
			labEndIp.Text=Obsaza.IpAddr.intIp2dotIp(
								Obsaza.IpAddr.getEndIntIp(
									Obsaza.IpAddr.dotIp2intIp(txtStartIp.Text)
									,int.Parse(ddlMask.SelectedValue)));
			//确认开始地址正确
			string correctStartIp=Obsaza.IpAddr.intIp2dotIp(Obsaza.IpAddr.getStartIntIp(Obsaza.IpAddr.dotIp2intIp(txtStartIp.Text),
				int.Parse(ddlMask.SelectedValue)));
			// If the trimmed input differs from the start IpAddr derives for this mask, the box is
			// overwritten and a notice shown, so the start later stored belongs to the same block
			// as the computed end.
			if(txtStartIp.Text.Trim()!=correctStartIp) {
				output.Text="输入的开始地址不正确，已经被修改";
				txtStartIp.Text=correctStartIp;
			}
			//计算IP地址数量
			labIpNum.Text=System.Math.Pow(2,32-Double.Parse(ddlMask.SelectedValue)).ToString();
		}

		/// <summary>
		/// The guard only tests for the text "0", which its message treats as meaning the compute
		/// step was skipped; any other count text lets the user continue.
		/// </summary>
		private void btnAddRootSubnet_Click(object sender, System.EventArgs e)
		{
			if(labIpNum.Text=="0") {
				output.Text="IP地址个数不能为0，请检查是否已计算结束地址（第③步）。";
				return;
			}
			// Swaps panels and copies the inputs into read-only labels; the mask label gets the
			// list item's display text, not its value.
			panelInputForm.Visible=false;
			panelConfirm.Visible=true;
			labStartIp1.Text=txtStartIp.Text;
			labEndIp1.Text=labEndIp.Text;
			labMask1.Text=ddlMask.Items[ddlMask.SelectedIndex].Text;
			labIpNumber1.Text=labIpNum.Text;
			labDescription1.Text=txtDescription.Text;
		}

		/// <summary>
		/// Only switches panels back; the typed values are still in their controls, so nothing
		/// needs restoring.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			panelInputForm.Visible=true;
			panelConfirm.Visible=false;
		}

		/// <summary>
		/// Inserts one row into subnet with pid 0 and issubnet true, the start and end converted to
		/// integers, and the mask value and description as parameters. On success the completion
		/// panel replaces the confirmation panel; an OleDbException leaves the confirmation panel
		/// visible and shows the provider's message.
		/// </summary>
		private void btnConfirm_Click(object sender, System.EventArgs e)
		{
			
			// OLE DB connection to the database file named by the DBFile application setting,
			// mapped to a physical path.
			OleDbConnection conn=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
				+Server.MapPath(ConfigurationSettings.AppSettings["DBFile"]));
		
			try {
				conn.Open();
				string strInsert="Insert into subnet (pid,startip,endip,issubnet,mask,description) values(0,"
					+Obsaza.IpAddr.dotIp2intIp(txtStartIp.Text)+" ,"
					+Obsaza.IpAddr.dotIp2intIp(labEndIp.Text)+",true,@mask,@description)";

				OleDbCommand cmdInsert=new OleDbCommand(strInsert,conn);
				// OLE DB binds parameters by position, not by name, so these Add calls must stay
				// in the same order as @mask and @description appear in the statement.
				cmdInsert.Parameters.Add("@mask",ddlMask.SelectedValue);
				cmdInsert.Parameters.Add("@description",txtDescription.Text);
				cmdInsert.ExecuteNonQuery();
				
				panelConfirm.Visible=false;
				pnlAddOver.Visible=true;
			}
			catch(OleDbException ea){
				output.Text=ea.Message;
			}
			finally {
				// Runs on both the success and the failure path, so the connection is always
				// closed.
				conn.Close();
			}
		}
	}
}
