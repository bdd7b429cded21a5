/*
 * Sets up, once at application start, the shared resource lookup from which pages read their
 * localized text.
 */
using System;
using System.Resources;
using System.Web;

namespace IPMAN
{
	/// <summary>
	/// 应用程序启动时把多语言文字资源放入 Application["RM"]，各页面从中取文字。
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		protected void Application_Start(Object sender, EventArgs e)
		{
			Application["RM"] = new ResourceManager("IPMAN.Strings", typeof(Global).Assembly);
		}
	}
}
