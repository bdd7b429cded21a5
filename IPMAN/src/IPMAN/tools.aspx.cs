/*
 * Subnet calculator page; Page_Init localizes captions from Application["RM"]. btnCompute_Click,
 * and ddlNetMask_SelectedIndexChanged when the address is valid, turn the address in txtIp and the
 * prefix length in ddlNetMask into start and end addresses and an address count, using
 * Obsaza.IpAddr conversions. btnCompute_Click also fills ddlSubnetMask with longer prefixes.
 * btnGetSubnets_Click then splits the range into subnets, reading the start address back from
 * labStartIp, so it relies on a compute step having run first.
 */
namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Tools 的摘要说明。
	/// </summary>
	public class Tools : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label labStartIp;
		protected System.Web.UI.WebControls.Label labEndIp;
		protected System.Web.UI.WebControls.Label labIpNumber;
		protected System.Web.UI.WebControls.Label labSubnetNumber;
		protected System.Web.UI.WebControls.DropDownList ddlNetMask;
		protected System.Web.UI.WebControls.DropDownList ddlSubnetMask;
		protected System.Web.UI.WebControls.TextBox txtIp;
		protected System.Web.UI.WebControls.Button btnCompute;
		protected System.Web.UI.WebControls.Button btnGetSubnets;
		protected System.Web.UI.WebControls.Label labIpNumberPerSubnet;
		protected System.Web.UI.WebControls.Label labSSubnetCalc;
		protected System.Web.UI.WebControls.RegularExpressionValidator validatorIp;
		protected System.Web.UI.WebControls.Label labSNetworkAddress;
		protected System.Web.UI.WebControls.Label labSSubnetMask;
		protected System.Web.UI.WebControls.Label labsStartIp;
		protected System.Web.UI.WebControls.Label labSEndIp;
		protected System.Web.UI.WebControls.Label labSIpNumber;
		protected System.Web.UI.WebControls.Label labSSubnettingMask;
		protected System.Web.UI.WebControls.Label labSSubnetsNumber;
		protected System.Web.UI.WebControls.Label labSIpNumberPerSubnet;
		protected System.Web.UI.WebControls.Table tblSubnet;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Resources.ResourceManager rm = null;

		private void Page_Init(object sender, System.EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null)
			{
				System.Threading.Thread.CurrentThread.CurrentCulture= System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			//lang
			rm = (System.Resources.ResourceManager) Application["RM"];
			// Without the shared ResourceManager, the captions keep their markup text.
			if(rm == null) return;

			labSSubnetCalc.Text = rm.GetString("subnetcalc");
			labSNetworkAddress.Text = rm.GetString("labSNetworkAddress");
			labSSubnetMask.Text = rm.GetString("labSSubnetMask");
			labsStartIp.Text = rm.GetString("labsStartIp");
			labSEndIp.Text = rm.GetString("labSEndIp");
			labSIpNumber.Text = rm.GetString("labSIpNumber");
			labSSubnettingMask.Text = rm.GetString("labSSubnettingMask");
			labSSubnetsNumber.Text = rm.GetString("labSSubnetsNumber");
			labSIpNumberPerSubnet.Text = rm.GetString("labSIpNumberPerSubnet");


		}
		private void Page_Load(object sender, System.EventArgs e)
		{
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
			this.btnCompute.Click += new System.EventHandler(this.btnCompute_Click);
			this.btnGetSubnets.Click += new System.EventHandler(this.btnGetSubnets_Click);
			this.ddlNetMask.SelectedIndexChanged += new System.EventHandler(this.ddlNetMask_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		
		#endregion

		private void ddlNetMask_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// 如果输入的数据错误的话，就忽略这一步

			if (!Obsaza.IpAddr.IsValidDotIp(txtIp.Text)) return;

			labEndIp.Text = Obsaza.IpAddr.intIp2dotIp(
				Obsaza.IpAddr.getEndIntIp(Obsaza.IpAddr.dotIp2intIp(txtIp.Text),int.Parse(ddlNetMask.SelectedValue)));
			labStartIp.Text = Obsaza.IpAddr.intIp2dotIp(
				Obsaza.IpAddr.getStartIntIp(Obsaza.IpAddr.dotIp2intIp(txtIp.Text),int.Parse(ddlNetMask.SelectedValue)));
			// The address count is 2 to the power of the host bits: prefix 24 gives 2^8 = 256, and
			// prefix 32 gives 1.
			labIpNumber.Text = ( Math.Pow(2,(32-double.Parse(ddlNetMask.SelectedValue)))).ToString();

		}

		#region 计算Network的相关信息
		private void btnCompute_Click(object sender, System.EventArgs e)
		{
			// validatorIp has already been evaluated when the click handler runs, so a failed
			// pattern match clears every result and the subnet list.
			if ((txtIp.Text==""||validatorIp.IsValid!=true))
			{
				labSubnetNumber.Text="";
				labIpNumberPerSubnet.Text="";
				ddlSubnetMask.Items.Clear();
				labStartIp.Text="";
				labEndIp.Text="";
				labSubnetNumber.Text="";
				labIpNumberPerSubnet.Text="";
				return;
			}
			labEndIp.Text = Obsaza.IpAddr.intIp2dotIp(
				Obsaza.IpAddr.getEndIntIp(Obsaza.IpAddr.dotIp2intIp(txtIp.Text),int.Parse(ddlNetMask.SelectedValue)));
			labStartIp.Text = Obsaza.IpAddr.intIp2dotIp(
				Obsaza.IpAddr.getStartIntIp(Obsaza.IpAddr.dotIp2intIp(txtIp.Text),int.Parse(ddlNetMask.SelectedValue)));
			labIpNumber.Text = ( Math.Pow(2,(32-double.Parse(ddlNetMask.SelectedValue)))).ToString();

			ddlSubnetMask.Items.Clear();
			// Offers each prefix from the network prefix up to 31, each item valued by its prefix
			// number. For prefix 24 that is 24 through 31, eight items.
			for (int i = int.Parse(ddlNetMask.SelectedValue);i<32 ;i++)
			{
				ListItem l = new ListItem("(" + i.ToString() + ") " + Obsaza.IpAddr.intIp2dotIp(Obsaza.IpAddr.mask2IntIp(i)),i.ToString());
				ddlSubnetMask.Items.Add(l);
			}
			// Clears the subnet results so counts from an earlier split do not sit beside a new
			// network.
			labSubnetNumber.Text="";
			labIpNumberPerSubnet.Text="";
		}
		#endregion

		#region 获得子网结果

		private void btnGetSubnets_Click(object sender, System.EventArgs e)
		{
			// 如果子网掩码无效的话
			if (ddlSubnetMask.SelectedIndex==-1)
			{
				// An empty list has no selection, as before the first compute or with network
				// prefix 32, so nothing is built.
				return;
			}

			int subnetMask = int.Parse(ddlSubnetMask.SelectedItem.Value);
			long longIpPerSubnet = (long) Math.Pow(2,32-subnetMask);
			// For example, network prefix 24 and subnet prefix 26 give 2^(26-24) = 4 subnets of
			// 2^(32-26) = 64 addresses each.
			int intSubnetNumber = (int) Math.Pow(2,subnetMask - int.Parse(ddlNetMask.SelectedValue));

			labSubnetNumber.Text = intSubnetNumber.ToString();
			labIpNumberPerSubnet.Text = longIpPerSubnet.ToString();

			// Uses the start shown by the last compute, not txtIp, so changing the address without
			// recomputing splits the old range.
			long longStartIp = Obsaza.IpAddr.dotIp2intIp(labStartIp.Text);

			//
			// 建立表头
			//

			TableRow tr0 = new TableRow();
			TableCell tc00 = new TableCell();
			tc00.Controls.Add(new LiteralControl("<b>Subnet Number</b>"));
			tc00.Width=150;
			tr0.Cells.Add(tc00);

			TableCell tc01 = new TableCell();
			tc01.Controls.Add(new LiteralControl("<b>Start IP</b>"));
			tc01.Width=230;
			tr0.Cells.Add(tc01);

			TableCell tc02 = new TableCell();
			tc02.Controls.Add(new LiteralControl("<b>End IP</b>"));
			tc02.Width=230;
			tr0.Cells.Add(tc02);

			// Rows added in code are not kept in view state, so each click builds the table afresh
			// with one header row.
			tblSubnet.Rows.Add(tr0);

			// Each row shows start and start+size-1, then advances by the size. With the example
			// above, the rows cover offsets 0–63, 64–127, 128–191 and 192–255 from the start
			// address.
			for (int i=0;i<intSubnetNumber;i++)
			{
				TableRow tr = new TableRow();
				TableCell tc0 = new TableCell();
				tc0.Controls.Add(new LiteralControl(i.ToString()));
				tr.Cells.Add(tc0);

				TableCell tc1 = new TableCell();
				tc1.Controls.Add(new LiteralControl(Obsaza.IpAddr.intIp2dotIp(longStartIp)));
				tr.Cells.Add(tc1);

				TableCell tc2 = new TableCell();
				tc2.Controls.Add(new LiteralControl(Obsaza.IpAddr.intIp2dotIp(longStartIp+longIpPerSubnet-1)));
				tr.Cells.Add(tc2);
				
				tblSubnet.Rows.Add(tr);
				
				longStartIp = longStartIp + longIpPerSubnet;			
			}
				
		}
		#endregion
	}
}
