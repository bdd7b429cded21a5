using System;
using System.Configuration;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace IPMAN.Tests
{
	/// <summary>
	/// Test-only module, registered in the test copy's Web.config alone; no licence file is made.
	/// index.aspx?behind=METHOD runs that event handler of index (btnLogin_Click with ?password=,
	/// btnLogout_Click, btnChinse_Click, btnEnglish_Click) for this session, and IP.aspx?behind=Page_Load
	/// renders the tree that IP's own Page_Load fills from the database: only Page_Init, which checks
	/// the licence, is skipped. index.aspx?session=KEY shows a session value.
	/// </summary>
	public class BehindLicenceModule : IHttpModule
	{
		public void Init(HttpApplication application)
		{
			application.PostAcquireRequestState += delegate
			{
				HttpContext context = application.Context;
				string method = context.Request.QueryString["behind"];
				if(context.Request.QueryString["session"] != null)
				{
					context.Response.Write(context.Session[context.Request.QueryString["session"]]);
					application.CompleteRequest();
				}
				else if(method != null && context.Request.Path.EndsWith("/index.aspx"))
				{
					Page page = New("IPMAN.index");
					Set(page, "txtPassword", new TextBox { Text = context.Request.QueryString["password"] });
					Set(page, "conn", Activator.CreateInstance(page.GetType().GetField("conn", All).FieldType,
						"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(ConfigurationManager.AppSettings["DBFile"])));
					Call(page, method, method.StartsWith("btnLogin") || method.StartsWith("btnLogout") ? EventArgs.Empty : new ImageClickEventArgs(0, 0));
				}
				else if(method == "Page_Load" && context.Request.Path.EndsWith("/IP.aspx"))
				{
					Page page = New("IPMAN.IP");
					Control tree = (Control)Activator.CreateInstance(page.GetType().GetField("subnetTree", All).FieldType);
					Label output = new Label();
					Set(page, "subnetTree", tree);
					Set(page, "output", output);
					Call(page, method, EventArgs.Empty);
					HtmlTextWriter writer = new HtmlTextWriter(context.Response.Output);
					tree.RenderControl(writer);
					output.RenderControl(writer);
					application.CompleteRequest();
				}
			};
		}

		public void Dispose() { }

		const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		static Page New(string type)
		{
			return (Page)Activator.CreateInstance(Type.GetType(type + ", IPMAN"));
		}

		static void Set(Page page, string field, object value)
		{
			page.GetType().GetField(field, All).SetValue(page, value);
		}

		static void Call(Page page, string method, EventArgs e)
		{
			page.GetType().GetMethod(method, All).Invoke(page, new object[] { null, e });
		}
	}
}
