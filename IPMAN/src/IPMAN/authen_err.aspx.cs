/*
 * Shows the localized not-authenticated message that pages such as AddRootSubnet redirect to when
 * the session lacks the login flag. Page_Init applies the language cookie to the thread culture
 * and sets the label from the shared ResourceManager; Page_Load does nothing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace IPMAN
{
	/// <summary>
	/// authen_err 的摘要说明。
	/// </summary>
	public class authen_err : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label labAuthenErr;

		protected System.Resources.ResourceManager rm = null;

		private void Page_Init(object sender, EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null){
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			// When application state holds no ResourceManager, the label keeps whatever text it
			// already had.
			rm=(System.Resources.ResourceManager)Application["RM"];
			if (rm==null) return;
			labAuthenErr.Text=rm.GetString("labAuthenErr");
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
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion
	}
}
