/*
 * Changes the password of the admin account. The old password is hashed with Tools.Md5String and
 * matched against the [admin] row, the new one is checked for length and against its confirmation,
 * and only then is the stored hash replaced. Page_Init prepares the messages and captions from the
 * shared ResourceManager, with English literals kept when it is missing, and btnChangePwd_Click
 * reports each outcome in the output label.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;
using Obsaza;

namespace IPMAN
{
	/// <summary>
	/// 客户端修改密码
	/// </summary>
	public class ChangePass : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.TextBox txtOldPwd;
		protected System.Web.UI.WebControls.TextBox txtNewPwd;
		protected System.Web.UI.WebControls.TextBox txtNewPwdConfirm;
		protected System.Web.UI.HtmlControls.HtmlTable tabForm;

		protected System.Resources.ResourceManager rm = null;
		protected System.Web.UI.WebControls.Label labTitle;
		protected System.Web.UI.WebControls.Button btnChangePwd;
		/// <summary>
		/// Messages for a short password, a mismatch, a wrong old password and success, filled in
		/// Page_Init so the click handler can use them.
		/// </summary>
		private string TXT1;
		private string TXT2;
		private string TXT3;
		private string TXT4;
		protected System.Web.UI.WebControls.Label labSOldPassword;
		protected System.Web.UI.WebControls.Label labSNewPassword;
		protected System.Web.UI.WebControls.Label labSConfirm;

		private void Page_Init(object sender, EventArgs e)
		{
			if(Request.Cookies.Get("language")!=null){
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			// English defaults come first, so the messages exist even when rm is null and
			// Page_Init returns early below.
			TXT1="Password Length Too Short(Should > 3).";
			TXT2="Password doesn't match confirmation.";
		    TXT3="Old Password not correct.";
		    TXT4="Password Changed.";

			rm=(System.Resources.ResourceManager)Application["RM"];
			if (rm==null) return;
			labTitle.Text=rm.GetString("changepass");
			labSOldPassword.Text=rm.GetString("labSOldPassword");
			labSNewPassword.Text=rm.GetString("labSNewPassword");
			labSConfirm.Text=rm.GetString("labSConfirm");
			btnChangePwd.Text=rm.GetString("btnChangePwd");

			// Resource strings replace the defaults; this code is reached only when rm is
			// non-null.
			TXT1=rm.GetString("changepassTXT1");
			TXT2=rm.GetString("changepassTXT2");
			TXT3=rm.GetString("changepassTXT3");
			TXT4=rm.GetString("changepassTXT4");
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Clears the message from an earlier postback.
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
			this.btnChangePwd.Click += new System.EventHandler(this.btnChangePwd_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion

		/// <summary>
		/// Both commands share one connection that is opened once. The reader is closed before the
		/// update because the connection is busy while a data reader is open on it.
		/// </summary>
		private void btnChangePwd_Click(object sender, System.EventArgs e)
		{
			OleDbConnection conn=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
				+Server.MapPath(ConfigurationSettings.AppSettings["DBFile"]));
			OleDbCommand cmd=new OleDbCommand("select * from [admin] where username='admin' and password=@password",conn);
			// The old password is compared as its hash, so the [password] column holds values from
			// the same Md5String that index.aspx's login uses.
			cmd.Parameters.Add("@password",Obsaza.Tools.Md5String(txtOldPwd.Text));
			
			conn.Open();
			try {
			OleDbDataReader odr=cmd.ExecuteReader();
			bool pwdOK=false;
			// A returned row means the old password matched. The new one must then have at least 3
			// characters ("abc" passes, "ab" fails) and equal the confirmation; pwdOK becomes true
			// only when both hold.
			if(odr.Read()) {
				//老密码正确，判断新密码合法性
				if(txtNewPwd.Text.Length<3) {
					output.Text=TXT1;
				}
				else if(txtNewPwd.Text!=txtNewPwdConfirm.Text) {
					output.Text=TXT2;
				}
				else pwdOK=true;
			}
			else {
				output.Text=TXT3;
			}
			odr.Close();
				
			//更新密码
			if(pwdOK) {
				// Parameters bind by position here as well; the update rewrites only the admin
				// row.
				OleDbCommand cmd2=new OleDbCommand("update [admin] set [password]=@password where [username]='admin'",conn);
				cmd2.Parameters.Add("@password",Obsaza.Tools.Md5String(txtNewPwd.Text));
				cmd2.ExecuteNonQuery();
				output.Text=TXT4;
				//隐藏控件，因为重定向总是抛出一个错误
				tabForm.Visible=false;
				btnChangePwd.Visible=false;
			}
			}
			finally {
				// Closes the connection even if a query or the update throws.
				conn.Close();
			}
		}
	}
}
