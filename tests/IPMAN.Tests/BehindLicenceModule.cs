using System;
using System.Web.Compilation;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace IPMAN.Tests
{
	/// <summary>
	/// Test-only module, registered in the test copy's Web.config alone; no licence file is made.
	/// PAGE?behind=METHOD builds the page from its markup and runs its Page_Load and then that event
	/// handler for this session (index's btnLogin_Click with ?password=, btnLogout_Click, btnChinse_Click,
	/// btnEnglish_Click); with METHOD Page_Load it renders the form, such as the tree that IP's own
	/// Page_Load fills from the database. Only Page_Init, which checks the licence, is skipped.
	/// ?session=KEY shows a session value.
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
				else if(method != null)
				{
					// The page as its markup builds it, then Page_Load and the handler, without Page_Init.
					Page page = (Page)BuildManager.CreateInstanceFromVirtualPath(context.Request.Path, typeof(Page));
					typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
					Call(page, "FrameworkInitialize");
					if(context.Request.QueryString["password"] != null)
						((TextBox)page.FindControl("txtPassword")).Text = context.Request.QueryString["password"];
					Call(page, "Page_Load", null, EventArgs.Empty);
					if(method != "Page_Load")
						Call(page, method, null, method.StartsWith("btnLog") ? EventArgs.Empty : new ImageClickEventArgs(0, 0));
					else
						foreach(Control control in page.FindControl("form1").Controls)
							control.RenderControl(new HtmlTextWriter(context.Response.Output));
					application.CompleteRequest();
				}
			};
		}

		public void Dispose() { }

		static void Call(Page page, string method, params object[] arguments)
		{
			Type type = page.GetType();
			while(type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null)
				type = type.BaseType;
			type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Invoke(page, arguments);
		}
	}
}
