/*
 * Checks the license on each request and redirects to Expire.html on failure. It then picks the
 * language from session, cookie or browser in that order, refreshes a 31-day language cookie when
 * the language came from the session, and fills captions from the shared ResourceManager.
 * Page_Load shows either the login form or the logout button according to the session's "logined"
 * flag, which the login and logout handlers set before redirecting back here.
 * ServerLicenseProvider, the base of the provider named on this class, reads one colon-separated
 * line from licenses/IPMAN.lic, checks its product code and expiry, and caches accepted licenses
 * per type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;
using Obsaza;
using System.Security.Cryptography.X509Certificates;

namespace IPMAN
{
	/// <summary>
	/// 首页：登录、语言选择及许可证检查
	/// </summary>
	[LicenseProvider(typeof(EncryptedLicenseProvider))]
	public class index : System.Web.UI.Page
	{
		/// <summary>
		/// Created fresh in Page_Load on every request and opened only by btnLogin_Click.
		/// </summary>
		private OleDbConnection conn;

		protected System.Web.UI.WebControls.Label output;
		protected System.Web.UI.WebControls.Button btnLogin;
		protected System.Web.UI.WebControls.Label labPassword;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Button btnLogout;
		protected System.Web.UI.WebControls.HyperLink lnkChangePass;
		protected System.Web.UI.WebControls.Label labProductName;
		protected System.Web.UI.WebControls.HyperLink lnkDns;
		protected System.Web.UI.WebControls.HyperLink lnkIpMonitor;
		protected System.Web.UI.WebControls.HyperLink lnkSubnetCalc;
		protected System.Web.UI.WebControls.ImageButton btnChinse;
		protected System.Web.UI.WebControls.ImageButton btnEnglish;
		protected System.Web.UI.WebControls.HyperLink lnkIpManage;
		protected System.Web.UI.WebControls.Label labLicense;
		protected System.Web.UI.WebControls.HyperLink lnkSyslog;

		private void Page_Init(object sender, EventArgs e)
		{
			// 校验许可证
			labLicense.Text="";
			IPManLicense license;
			try {
				// Validate throws a LicenseException when the provider returns no license. The
				// result is cast to IPManLicense, so the provider must return that type. Any of
				// these failures lands in the catch.
				license=(IPManLicense)LicenseManager.Validate(typeof(IP),this);
				// Shows the license's Username and its Ticks formatted as a yyyy-MM-dd date.
				labLicense.Text="LicensedTo:"+license.Username+"/"+new DateTime(license.Ticks).ToString("yyyy-MM-dd");
				license.Dispose();
			}
			catch(Exception) {
				// Redirect ends the request here, so an unlicensed request never reaches the
				// language or login code.
				Response.Redirect("Expire.html");
			}

			// 选择语言
			if(Session["language"]!=null) {
				//写COOKIE
				HttpCookie cookie=new HttpCookie("language",Session["language"].ToString());
				// Every request with a session language pushes the cookie's expiry 31 days ahead.
				// The other pages' Page_Init reads only this cookie to choose their culture.
				cookie.Expires=DateTime.Now+new System.TimeSpan(31, 0, 0, 0, 0);
				Response.Cookies.Add(cookie);
				//设置语言
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Session["language"].ToString());
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
				// The highlighted flag image marks the active language. Any culture other than
				// zh-cn, compared without regard to case, counts as English.
				if(Session["language"].ToString().ToLower()=="zh-cn") {
					//当前为汉语
					btnChinse.ImageUrl="images/chinese1.gif";
					btnEnglish.ImageUrl="images/english.gif";
				}
				else {
					//当前为英文
					btnChinse.ImageUrl="images/chinese.gif";
					btnEnglish.ImageUrl="images/english1.gif";
				}
			}
			else {
				//从COOKIE中读取语言设置
				try {
					string cultureStr=Request.Cookies.Get("language")==null ? null : Request.Cookies.Get("language").Value;
					// A cookie value longer than two characters, such as "en-US", is used as is. A
					// shorter value such as "zh", or no cookie, falls back to the browser's first
					// Accept-Language entry. A null or empty UserLanguages, or a name
					// CreateSpecificCulture rejects, throws into the catch, which settles on
					// en-US. This branch writes no cookie.
					if(cultureStr!=null && cultureStr.Length>2) {
						Session["language"]=cultureStr;
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cultureStr);
					}
					else {		
						Session["language"]=Request.UserLanguages[0];
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
					}
				}
				catch(Exception) {
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
					Session["language"]="en-US";
				}
				// The UI culture follows the formatting culture, so the resource lookups below
				// return the chosen language.
				System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			// 设置文字
			rm=(System.Resources.ResourceManager)Application["RM"];
			// Without a ResourceManager in application state, the captions below are left as they
			// were.
			if (rm==null) return;
			labProductName.Text=rm.GetString("productname")+"v1.0";
			btnLogin.Text=rm.GetString("login");
			btnLogout.Text=rm.GetString("logout");
			// The link text puts raw image HTML in front of the caption, which works because
			// HyperLink renders its Text without encoding it.
			lnkDns.Text="<img src=images/finddns.gif border=0>"+rm.GetString("dnslookup");
			lnkSubnetCalc.Text="<img src=images/subnetcalc.gif border=0>"+rm.GetString("subnetcalc");
			lnkIpMonitor.Text="<img src=images/ipmonitor.gif border=0>"+rm.GetString("ipmonitor");
			lnkChangePass.Text="<img src=images/password.gif border=0>"+rm.GetString("changepass");
			labPassword.Text=rm.GetString("password");
			lnkSyslog.Text="<img src=images/syslog.gif border=0>"+rm.GetString("syslog_title");
			lnkIpManage.Text="<img src=images/ipmanage.gif border=0>"+rm.GetString("ipmanage_title");
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Built on every request, including visits that never log in; only the login handler
			// opens it.
			conn=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
				+Server.MapPath(ConfigurationSettings.AppSettings["DBFile"]));
			
			// Visibility is set only on the first load and postbacks keep it. Login and logout
			// both redirect, so the next visit is a fresh load that applies the new state.
			if(!Page.IsPostBack) {
				// 检查是否已登录
				if(Session["logined"]!=null && Session["logined"].ToString()=="TRUE") {
					lnkChangePass.Visible=true;
					labPassword.Visible=false;
					btnLogin.Visible=false;
					txtPassword.Visible=false;
					btnLogout.Visible=true;
				}
				else {
					lnkChangePass.Visible=false;
					labPassword.Visible=true;
					btnLogin.Visible=true;
					txtPassword.Visible=true;
					btnLogout.Visible=false;
				}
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
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
			this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
			this.btnChinse.Click += new ImageClickEventHandler(this.btnChinse_Click);
			this.btnEnglish.Click += new ImageClickEventHandler(this.btnEnglish_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);
		}
		#endregion

		//登录
		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			// The username is fixed to admin and the typed password is compared as its Md5String
			// hash, the same form ChangePass stores. Parameters bind by position, so @username
			// must be added before @password.
			OleDbCommand cmd=new OleDbCommand("select * from [admin] where username=@username and password=@password",conn);
			cmd.Parameters.Add("@username","admin");
			cmd.Parameters.Add("@password",Obsaza.Tools.Md5String(txtPassword.Text));
			conn.Open();
			OleDbDataReader odr=cmd.ExecuteReader();
			// A match sets the exact string "TRUE" that AddRootSubnet and this page test for; a
			// miss sets "FALSE", which those checks treat as logged out.
			if(odr.Read()) {
				Session["logined"]="TRUE";
			}
			else {
				Session["logined"]="FALSE";
			}
			odr.Close();
			conn.Close();
			// Redirecting back turns the postback into a fresh load, so Page_Load shows the
			// controls for the new flag.
			Response.Redirect("index.aspx");
		}

		//反登录
		private void btnLogout_Click(object sender, System.EventArgs e)
		{
			// Only the flag is reset; the session and its language stay.
			Session["logined"]="FALSE";
			Response.Redirect("index.aspx");
		}

		/// <summary>
		/// Stores zh-CN in the session and redirects. The next Page_Init reads it from the session,
		/// writes the cookie and highlights the Chinese flag. If CreateSpecificCulture throws, the
		/// catch falls back to en-US for this request and the session is left unchanged.
		/// </summary>
		private void btnChinse_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try {
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("zh-CN");
				Session["language"]="zh-CN";
				Response.Redirect("index.aspx");
			}
			catch(Exception) {
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			}
			System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
		}

		/// <summary>
		/// Same flow as btnChinse_Click, with en-US.
		/// </summary>
		private void btnEnglish_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try {
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
				Session["language"]="en-US";
				Response.Redirect("index.aspx");
			}
			catch(Exception) {
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			}
			System.Threading.Thread.CurrentThread.CurrentUICulture=System.Threading.Thread.CurrentThread.CurrentCulture;
		}

		//在密码框中回车即登录
		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			// TextChanged is raised during the postback before the button's Click. When the box
			// holds new text, the login runs here, and its redirect ends the request before
			// btnLogin_Click could run a second time. The null arguments are never read.
			btnLogin_Click(null,null);
		}

		/// <summary>
		/// Shared ResourceManager from application state, assigned in Page_Init.
		/// </summary>
		protected System.Resources.ResourceManager rm=null;
	}


    /// <summary>
    /// 许可管理
    /// </summary>
    public class ServerLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Splits the license line on ':' and passes IPManLicense the whole line, the second field
        /// parsed as a 64-bit integer under the invariant culture, and the third field. It runs
        /// only after ValidateLicenseData has confirmed three fields. A non-numeric second field
        /// throws FormatException out of GetLicense.
        /// </summary>
        protected virtual ServerLicense CreateLicense(Type type, String key)
        {
            String str = key;
            String[] str1 = str.Split(':');
            return new IPManLicense(type, key, Int64.Parse(str1[1], System.Globalization.CultureInfo.InvariantCulture), str1[2]);
        }

        /// <summary>
        /// Used at design time: a license with an empty key, built without reading any file.
        /// </summary>
        protected virtual ServerLicense CreateEmptyLicense(Type type)
        {
            return new ServerLicense(type, String.Empty);
        }

        /// <summary>
        /// Static, so accepted licenses are cached once per application domain and shared by all
        /// requests.
        /// </summary>
        private static readonly ServerLicenseCollector LicenseCollector = new ServerLicenseCollector();

        public override License GetLicense(LicenseContext context, Type type, Object instance, Boolean allowExceptions)
        {
            // 许可证对象
            ServerLicense license = null;
            String restrictionReasons = null;

            // Page 是临时对象，设计时不会被编译返回错误
            if (context.UsageMode == LicenseUsageMode.Designtime)
            {
                // 构建空对象
                license = CreateEmptyLicense(type);
            }
            else
            {
                // 运行时，尝试获取并校验许可证
                license = LicenseCollector.GetLicense(type);
                // On a cache miss the line is read, parsed and validated. Only a license that
                // passes ValidateLicense is cached, so a missing or rejected file is read again on
                // every call.
                if (license == null)
                {
                    //证书不在缓存中
                    String licenseValue = GetLicenseData(type);
                    if (licenseValue != null && licenseValue.Length != 0 && ValidateLicenseData(type, licenseValue))
                    {
                        ServerLicense serverLicense = CreateLicense(type, licenseValue);
                        if (ValidateLicense(serverLicense, out restrictionReasons))
                        {
                            license = serverLicense;
                            LicenseCollector.AddLicense(type, license);
                        }
                    }
                }
                else
                {
                    //证书在缓存中
                    if (!ValidateLicense(license, out restrictionReasons))
                    {
                        // A cached license is checked again on every call, so one that expires
                        // after caching is rejected here, although it stays in the cache.
                        license = null;
                    }
                }
            }
            // With exceptions allowed, a null license throws. restrictionReasons is non-null only
            // when ValidateLicense rejected a parsed license, so a missing or malformed file gives
            // the plain LicenseException.
            if (allowExceptions && license == null)
            {
                if (restrictionReasons == null)
                    throw new LicenseException(type);
                else
                    throw new LicenseException(type, instance, restrictionReasons);
            }
            return license;
        }

        /// <summary>
        /// Reads only the first line of the stream from GetLicenseDataStream, which a subclass may
        /// wrap for decryption, then closes the stream. Returns null when there is no file or the
        /// stream is empty.
        /// </summary>
        protected virtual String GetLicenseData(Type type)
        {
            String license = null;
            Stream licenseStream = null;
            try
            {
                licenseStream = GetLicenseDataStream(type);
                if (licenseStream != null)
                {
                    StreamReader sr = new StreamReader(licenseStream);
                    license = sr.ReadLine();
                }
            }
            finally
            {
                if (licenseStream != null)
                {
                    licenseStream.Close();
                    licenseStream = null;
                }
            }
            return license;
        }

        protected virtual Stream GetLicenseDataStream(Type type)
        {
            //guess the file
            String assemblyName = type.Assembly.GetName().Name;
            String assemblyVersion = type.Assembly.GetName().Version.ToString();
            // The path is the same for every type; MapPath resolves it against the application
            // root through the current HTTP context.
            String licenseFile = "~/licenses/IPMAN.lic";
            String licenseLocation = null;
            try
            {
                licenseLocation = HttpContext.Current.Server.MapPath(licenseFile);
                if (!File.Exists(licenseLocation))
                {
                    licenseLocation = null;
                }
            }
            catch
            {
                // do not throw, treat as license file not found
            }
            // Any failure to map the path, including a missing HttpContext, is swallowed in the
            // catch above, so GetLicense receives a null stream instead of an exception.
            if (licenseLocation != null)
                return new FileStream(licenseLocation, FileMode.Open, FileAccess.Read, FileShare.Read);
            else
                return null;
        }

        protected virtual Boolean ValidateLicense(ServerLicense license, out String errorMessage)
        {
            // Only expiry is checked. A license is rejected when its IsExpired is true, and the
            // message set here becomes the reason in GetLicense's LicenseException.
            errorMessage = null;//此变量用于显示错误信息
            IPManLicense serverLicense = (IPManLicense)license;
            if (serverLicense.IsExpired)
            {
                errorMessage = "The License has expired.";
                return false;
            }
            return true;
        }

        protected virtual Boolean ValidateLicenseData(Type type, String licenseData)
        {
            Boolean result = false;
            // Accepts a line only when it has exactly three colon-separated fields and the first
            // equals the product code, ignoring case. For example "ipmanstdislicensed:1:x" passes,
            // while a line with four fields fails.
            String[] actualData = licenseData.Split(':');
            if (actualData.Length == 3)
            {//证书完整
                //validate product code
                return String.Compare("IPManStdIsLicensed", actualData[0], true, System.Globalization.CultureInfo.InvariantCulture) == 0;
            }
            return result;
        }

        /// <summary>
        /// Per-type map of accepted licenses behind the static cache. HybridDictionary starts as a
        /// list and switches to a hash table as it grows.
        /// </summary>
        private sealed class ServerLicenseCollector
        {
            private IDictionary _collectedLicenses;

            public ServerLicenseCollector()
            {
                _collectedLicenses = new System.Collections.Specialized.HybridDictionary();
            }

            public void AddLicense(Type objectType, ServerLicense license)
            {
                if (objectType == null)
                    throw new ArgumentNullException("objectType");
                if (license == null)
                    throw new ArgumentNullException("objectType");

                // Indexer assignment replaces an earlier license for the same type instead of
                // throwing on a duplicate.
                _collectedLicenses[objectType] = license;
            }

            public ServerLicense GetLicense(Type objectType)
            {
                if (objectType == null)
                    throw new ArgumentNullException("objectType");
                // An empty map returns null early. For a type with no entry, the dictionary
                // indexer also returns null.
                if (_collectedLicenses.Count == 0)
                {
                    return null;
                }
                return (ServerLicense)_collectedLicenses[objectType];
            }

            public void RemoveLicense(Type objectType)
            {
                if (objectType == null)
                    throw new ArgumentNullException("objectType");

                _collectedLicenses.Remove(objectType);
            }
        }
    }
}
