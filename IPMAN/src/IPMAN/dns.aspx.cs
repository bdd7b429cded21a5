/*
 * Resolves a host name or IP address typed by the user and shows the result as HTML in a label.
 * Page_Init sets the thread culture from a "language" cookie, then loads localized captions and
 * the empty-input prompt from the ResourceManager held in Application["RM"]. The button click and
 * the text box's change event both hand off to ResolveDns, which reads txtHost and writes
 * labDnsResolve.
 */
namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Tools_dns 的摘要说明。
	/// </summary>
	public class Tools_dns : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label labDnsResolve;
		protected System.Web.UI.WebControls.Button btnResolve;
		protected System.Web.UI.WebControls.Label labSDnslookup;
		protected System.Web.UI.WebControls.TextBox txtHost;

		/// <summary>
		/// Message shown for blank input; it starts as the English text and is replaced by the
		/// localized string only when Application["RM"] is set.
		/// </summary>
		private string txtInputIpOrHostname;

		protected System.Resources.ResourceManager rm = null;

		private void Page_Init(object sender, System.EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null)
			{
				System.Threading.Thread.CurrentThread.CurrentCulture= System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			txtInputIpOrHostname = "Please input the IP Address or DNS to resolve.";

			//lang
			rm = (System.Resources.ResourceManager) Application["RM"];
			// Without a shared ResourceManager, the captions keep their markup text and the prompt
			// stays English.
			if(rm == null) return;

			labSDnslookup.Text = rm.GetString("dnslookup");
			btnResolve.Text = rm.GetString("resolve");
			txtInputIpOrHostname = rm.GetString("txtInputIpOrHostname");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		private void ResolveDns()
		{
			// Whitespace-only input counts as empty, so no lookup is attempted.
			if(txtHost.Text.Trim().Length==0)
			{
				labDnsResolve.Text=txtInputIpOrHostname;
				return;
			}

			try
			{
				// The untrimmed text is passed on. Any lookup failure lands in the catch below,
				// and its message replaces the label text.
				System.Net.IPHostEntry h = System.Net.Dns.Resolve(txtHost.Text);
				System.Text.StringBuilder s = new System.Text.StringBuilder();
				s.Append("<B>DNS：</b><a href='http://"+h.HostName+"' target=_blank>"+h.HostName+"</a><BR>");
				s.Append("<b>Alias List:</b><br>");
				// Aliases and addresses are numbered from 0, so the second address shows as
				// Address1.
				for(int i=0;i<h.Aliases.Length;i++)
				{
					s.Append("&nbsp;&nbsp;Alias"+i+"："+"<a href='http://"+h.Aliases[i]+"' target=_blank>"+h.Aliases[i]+"</a><BR>");
				}

				s.Append("<b>Address List：</b><br>");
				for(int i=0;i<h.AddressList.Length;i++)
				{
					s.Append("&nbsp;&nbsp;Address"+i+"："+"<a href='http://"+h.AddressList[i].ToString()+"' target=_blank>"+h.AddressList[i].ToString()+"</a><BR>");
				}

				labDnsResolve.Text = s.ToString();
			}
			catch(Exception ex)
			{
				labDnsResolve.Text = ex.Message;
			}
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
			this.txtHost.TextChanged += new System.EventHandler(this.txtHost_TextChanged);
			this.btnResolve.Click += new System.EventHandler(this.btnResolve_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion

		private void btnResolve_Click(object sender, System.EventArgs e)
		{
			ResolveDns();
		}

		/// <summary>
		/// If the text was edited before the button was clicked, both this handler and
		/// btnResolve_Click run on the same postback, so the lookup runs twice and the later result
		/// is shown.
		/// </summary>
		private void txtHost_TextChanged(object sender, System.EventArgs e)
		{
			ResolveDns();
		}
	}
}
