namespace IPMAN
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		title_user_va 的摘要说明。
	/// </summary>
	public class Title : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlTable Table3;
		protected System.Web.UI.WebControls.Label labTitle;

		private void Page_Load(object sender, System.EventArgs e)
		{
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
			Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#region User defined properties
		/// <summary>
		/// Reads and writes labTitle directly, so it only works once the child controls exist; the
		/// value then survives postbacks through the label's view state.
		/// </summary>
		public String Text
		{
			set{
				labTitle.Text= value;
			}
			get{
				return labTitle.Text;
			}
		}

		public int UpSpace
		{
			set{
				
			}
			get{
				return 0;
			}
		}
		#endregion
	}
}
