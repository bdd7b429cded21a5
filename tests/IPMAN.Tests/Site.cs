using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

namespace IPMAN.Tests
{
	/// <summary>
	/// A fresh copy of the site (IPMAN/src) started by scripts/web.sh as users start it, with the
	/// test-only BehindLicenceModule registered in the copy's Web.config alone.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		public const int Port = 18080;
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "ipman-site-" + Guid.NewGuid().ToString("N"));
		readonly Process web;

		public static string Repo()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(Path.Combine(dir, "scripts/web.sh")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		public SiteFixture()
		{
			string src = Path.Combine(Repo(), "IPMAN/src");
			foreach(string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
			{
				string rel = file.Substring(src.Length + 1);
				if(rel.StartsWith("IPMAN/obj/") || rel.StartsWith("db/ipman.db")) continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, rel)));
				File.Copy(file, Path.Combine(Dir, rel));
			}
			File.Copy(typeof(SiteFixture).Assembly.Location, Path.Combine(Dir, "bin/IPMAN.Tests.dll"));
			string config = Path.Combine(Dir, "Web.config");
			File.WriteAllText(config, File.ReadAllText(config).Replace("<system.web>",
				"<system.web><httpModules><add name=\"BehindLicence\" type=\"IPMAN.Tests.BehindLicenceModule, IPMAN.Tests\" /></httpModules>"));
			ProcessStartInfo start = new ProcessStartInfo("setsid", "bash " + Path.Combine(Repo(), "scripts/web.sh"));
			start.UseShellExecute = false;
			start.EnvironmentVariables["SITE_DIR"] = Dir;
			start.EnvironmentVariables["WEB_PORT"] = Port.ToString();
			start.EnvironmentVariables["FCGI_PORT"] = (Port + 1).ToString();
			web = Process.Start(start);
			for(int i = 0; i < 120; i++)
			{
				try { if(new Browser().Get("Expire.html").Contains("licence")) return; }
				catch(Exception) { }
				Thread.Sleep(500);
			}
			throw new Exception("the site did not start");
		}

		public void Dispose()
		{
			Process.Start("kill", "-TERM -- -" + web.Id).WaitForExit();
			web.WaitForExit(10000);
			Directory.Delete(Dir, true);
		}

		public string DbFile { get { return Path.Combine(Dir, "db/ipman.db"); } }

		public object Scalar(string sql, params object[] values) { return Db.Scalar(DbFile, sql, values); }
		public void Exec(string sql, params object[] values) { Db.Scalar(DbFile, sql, values); }

		/// <summary>How many files open in any process are the site's database: none once each request has closed its connection.</summary>
		public int OpenDbFiles()
		{
			ProcessStartInfo ls = new ProcessStartInfo("sh", "-c \"ls -l /proc/[0-9]*/fd 2>/dev/null | grep -c '" + DbFile + "$'\"");
			ls.UseShellExecute = false;
			ls.RedirectStandardOutput = true;
			using(Process p = Process.Start(ls))
				return int.Parse(p.StandardOutput.ReadToEnd().Trim());
		}
	}

	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture> { }

	public static class Db
	{
		/// <summary>Runs sql with its values bound, in order, to its ? placeholders.</summary>
		public static object Scalar(string file, string sql, params object[] values)
		{
			using(SqliteConnection conn = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=5"))
			using(SqliteCommand command = new SqliteCommand(sql, conn))
			{
				conn.Open();
				foreach(object value in values)
					command.Parameters.Add(new SqliteParameter { Value = value });
				return command.ExecuteScalar();
			}
		}
	}

	/// <summary>One browser session: cookies, the last page, and its form posted back as a browser does.</summary>
	public class Browser
	{
		readonly HttpClient http;
		public readonly CookieContainer Cookies = new CookieContainer();
		public string Html = "";
		public string Url;
		public HttpStatusCode Status;
		public string Location;

		public Browser(string language = null, string userAgent = null)
		{
			http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = Cookies });
			if(userAgent != null) http.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
			http.BaseAddress = new Uri("http://127.0.0.1:" + SiteFixture.Port + "/IPMAN/");
			if(language != null) Cookies.Add(new Cookie("language", language, "/", "127.0.0.1"));
		}

		string Take(HttpResponseMessage response, string url)
		{
			Status = response.StatusCode;
			Location = response.Headers.Location == null ? null : response.Headers.Location.ToString();
			Html = response.Content.ReadAsStringAsync().Result;
			Url = url;
			return Html;
		}

		public string Get(string url)
		{
			return Take(http.GetAsync(url).Result, url);
		}

		/// <summary>Logs the session in (or not) through index.aspx's own login code, behind the licence check.</summary>
		public void Login(string password = "admin")
		{
			Get("index.aspx?behind=btnLogin_Click&password=" + Uri.EscapeDataString(password));
		}

		/// <summary>Another session, never logged in, that holds this session's last page and form.</summary>
		public Browser WithoutLogin()
		{
			return new Browser { Html = Html, Url = Url };
		}

		public bool IsAdmin()
		{
			Get("AddRootSubnet.aspx");
			return Status == HttpStatusCode.OK;
		}

		/// <summary>The value of a control on the last page: an input's value, a select's chosen option, a span's text.</summary>
		public string Value(string id)
		{
			Match input = Regex.Match(Html, "<input[^>]*id=\"" + id + "\"[^>]*>");
			if(input.Success) return Attr(input.Value, "value") ?? "";
			Match select = Regex.Match(Html, "<select[^>]*id=\"" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
			if(select.Success) return Selected(select.Groups[1].Value);
			return WebUtility.HtmlDecode(Regex.Match(Html, "<span[^>]*id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);
		}

		public string[] Options(string id)
		{
			string select = Regex.Match(Html, "<select[^>]*id=\"" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
			List<string> values = new List<string>();
			foreach(Match option in Regex.Matches(select, "<option[^>]*>"))
				values.Add(WebUtility.HtmlDecode(Attr(option.Value, "value")));
			return values.ToArray();
		}

		static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
		}

		static string Selected(string options)
		{
			Match chosen = Regex.Match(options, "<option[^>]*selected=\"selected\"[^>]*>");
			if(!chosen.Success) chosen = Regex.Match(options, "<option[^>]*>");
			return chosen.Success ? WebUtility.HtmlDecode(Attr(chosen.Value, "value")) : null;
		}

		/// <summary>Posts the page's form with its current values, the given changes, and the clicked button or event target.</summary>
		public string Post(string button, params string[] changes)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach(Match input in Regex.Matches(Html, "<input[^>]*>"))
			{
				string type = Attr(input.Value, "type"), name = Attr(input.Value, "name");
				if(name == null || type == "submit" || type == "image" || (type == "checkbox" && !input.Value.Contains("checked"))) continue;
				fields[name] = Attr(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
			}
			foreach(Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
				if(Selected(select.Groups[2].Value) != null) fields[select.Groups[1].Value] = Selected(select.Groups[2].Value);
			for(int i = 0; i + 1 < changes.Length; i += 2)
				fields[changes[i]] = changes[i + 1];
			if(button != null)
			{
				Match tag = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>");
				if(tag.Success) fields[button] = Attr(tag.Value, "value") ?? "";
				else fields["__EVENTTARGET"] = button;
			}
			string action = Attr(Regex.Match(Html, "<form[^>]*>").Value, "action");
			string url = new Uri(new Uri(http.BaseAddress, Url), action).ToString();
			return Take(http.PostAsync(url, new FormUrlEncodedContent(fields)).Result, url);
		}
	}
}
