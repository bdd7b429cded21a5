/*
 * Builds the navigation tree: a fixed Tools node with links to the subnet map, IP search and
 * add-subnet pages, followed by the subnet and range rows of the Access database nested by their
 * PID. Page_Init checks the license, applies the culture from the language cookie and loads the
 * localized captions. Page_Load then uses those captions, because Init fires before Load.
 * Page_Load reads the whole subnet table once into a DataView that FillChildSubnetNode filters
 * recursively, level by level.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Data.OleDb;
using Microsoft.Web.UI.WebControls;
using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;
using TreeView = Microsoft.Web.UI.WebControls.TreeView;

namespace IPMAN
{
	[System.ComponentModel.LicenseProvider(typeof(EncryptedLicenseProvider))]
	public class IP : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label output;
		private OleDbConnection conn = null;
		private OleDbDataAdapter subnetAdapter = null;
		private DataSet subnetSet = null;
		private DataView subnetView = null;
		protected Microsoft.Web.UI.WebControls.TreeView subnetTree;
		protected System.Web.UI.WebControls.HyperLink lnkChangePass;
		protected System.Web.UI.WebControls.HyperLink lnkAddNet;
		protected System.Web.UI.WebControls.HyperLink lnkSubnetCalc;
		protected System.Web.UI.WebControls.HyperLink lnkSyslog;
		protected System.Web.UI.WebControls.HyperLink lnkIpMonitor;
		protected System.Web.UI.WebControls.HyperLink lnkDns;
		protected System.Web.UI.WebControls.HyperLink lnkSearchIp;
		private string strNetmap = null;
		private string strIpSearch = null;
		private string strAddSubnet = null;
		private string strTools = null;
		protected System.Web.UI.WebControls.HyperLink lnkSubnetMap;
		protected System.Web.UI.WebControls.ImageButton btnEnglish;
		protected System.Web.UI.WebControls.ImageButton btnChinse;
		protected System.Web.UI.WebControls.Button btnLogin;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Label labPassword;
		protected System.Web.UI.WebControls.TextBox txtUsername;
		protected System.Web.UI.WebControls.Label labUsername;
		protected System.Web.UI.WebControls.Button btnLogout;
		protected System.Web.UI.WebControls.Label labProductName;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ResourceManager rm = null;

		private void Page_Init(object sender, System.EventArgs e)
		{
			// LicenseManager.Validate throws when the provider grants no license for the IP type,
			// so the page stops here.
			System.ComponentModel.LicenseManager.Validate (typeof(IP));
			if(Request.Cookies.Get("language")!=null)
			{
				// The cookie value is used as a culture name, and the UI culture is set to match
				// so resource lookups follow the same language.
				Thread.CurrentThread.CurrentCulture=System.Globalization.CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread.CurrentUICulture=Thread.CurrentThread.CurrentCulture;
			}

			// The ResourceManager is shared application-wide under the key RM; when it is absent
			// the captions fall back to fixed English text.
			rm=(ResourceManager)Application["RM"];

			if(rm==null)
			{
				strNetmap="Subnet Map";
				strIpSearch="Search";
				strAddSubnet="Add Subnet";
				strTools="Tools";
				return;
			}

			strNetmap=rm.GetString("submetmap_netmap");
			strIpSearch=rm.GetString("searchip");
			strAddSubnet=rm.GetString("addsubnet");
			strTools=rm.GetString("tools");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A fresh connection is built on every request from the DBFile app setting, mapped to
			// a physical path; Fill opens it as needed.
			conn = new OleDbConnection ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["DBFile"]));

			// The tree is built only on the first request.
			if(!this.Page.IsPostBack)
			{
				try
				{
					// The view below sets no Sort, so sibling nodes keep this ascending startip
					// order.
					subnetAdapter = new OleDbDataAdapter("Select * from [subnet] order by [startip] asc",conn);
					subnetSet=new DataSet();
					subnetAdapter.Fill(subnetSet,"subnet");
					subnetView=new DataView(subnetSet.Tables["subnet"]);
					
					TreeNode root=new TreeNode();
					root.Text=strTools;
					root.ImageUrl="images/tools.gif";		
					root.Expanded=true;
					root.Target="right";
					subnetTree.Nodes.Add(root);

					TreeNode tnSubnetmap=new TreeNode();
					tnSubnetmap.Text=strNetmap;
					tnSubnetmap.ImageUrl="images/netmap.gif";		
					tnSubnetmap.Expanded=true;
					tnSubnetmap.NavigateUrl="subnetmap.aspx";
					tnSubnetmap.Target="right";
					root.Nodes.Add(tnSubnetmap);

					TreeNode tnIpSearch=new TreeNode();
					tnIpSearch.Text=strIpSearch;
					tnIpSearch.ImageUrl="images/find.gif";		
					tnIpSearch.Expanded=true;
					tnIpSearch.NavigateUrl="ip_search.aspx";
					tnIpSearch.Target="right";
					root.Nodes.Add(tnIpSearch);

					TreeNode tnAddSubnet=new TreeNode();
					tnAddSubnet.Text=strAddSubnet;
					tnAddSubnet.ImageUrl="images/add.gif";		
					tnAddSubnet.Expanded=true;
					tnAddSubnet.NavigateUrl="AddRootSubnet.aspx";
					tnAddSubnet.Target="right";
					root.Nodes.Add(tnAddSubnet);

					// PID 0 marks top-level entries; with no parent node they go directly into the
					// tree, beside Tools.
					FillChildSubnetNode(0,subnetTree,null,subnetView);
				}
				catch(Exception except)
				{
					// Any failure during the build, such as an unparsable row value, shows the
					// message and stack trace in red instead.
					output.ForeColor=System.Drawing.Color.Red;
					output.Text=except.Message+except.StackTrace;
				}
				finally
				{
					conn.Close ();
				}
			}
		}

		/// <summary>
		/// Adds a node for each row whose PID equals nPID, under tnParentNode or at the tree root
		/// when it is null, then recurses into each new node. Every call overwrites the shared
		/// RowFilter, so this level's nodes and IDs are collected first and recursion waits until
		/// that loop ends; recursing inside it would change what subnetView[i] points to. Example:
		/// rows ID 5 (PID 0) and ID 9 (PID 5) give node 5 at the root, then node 9 under it.
		/// </summary>
		private void FillChildSubnetNode(long nPID,TreeView tree,TreeNode tnParentNode,DataView subnetView)
		{
			
			subnetView.RowFilter="[PID] = "+nPID.ToString();
			int nCount=subnetView.Count;  

			if(nCount>0)
			{
				ArrayList arrNode=new ArrayList(nCount);
				ArrayList arrID=new ArrayList(nCount); //store each node's childSubnet's Pid 
				for(int i=0;i<nCount;i++)
				{
					TreeNode node=new TreeNode();
					// Caption is the dotted form of the numeric StartIp, plus the HTML-encoded
					// description in parentheses when it is not empty.
					node.Text=Obsaza.IpAddr.intIp2dotIp(long.Parse(subnetView[i]["StartIp"].ToString()))+
							(subnetView[i]["Description"].ToString().Length>0?"("+HttpUtility.HtmlEncode(subnetView[i]["Description"].ToString())+")":"");
					node.NavigateUrl="subnet.aspx?id="+subnetView[i]["ID"].ToString();

					if((bool)(subnetView[i]["IsSubnet"]))
					{
						// The icon depends on mask length, e.g. Mask 24 gives images/mask/24.gif;
						// masks below 8 get err.gif.
						if(subnetView[i]["Mask"]!=null && int.Parse(subnetView[i]["Mask"].ToString())>=8 )
						{
							node.ImageUrl="images/mask/"+subnetView[i]["Mask"].ToString()+".gif";	//subnet
						}
						else
						{
							node.ImageUrl="images/mask/err.gif";
						}
					}
					else
					{
						node.ImageUrl="images/mask/range.gif";	//range
					}

					if(tnParentNode==null)
					{
						tree.Nodes.Add(node);
					}
					else
					{
						tnParentNode.Nodes.Add(node);
					}

					arrNode.Add(node);
					arrID.Add(subnetView[i]["ID"]);
				}

				for(int j=0;j<nCount;j++)
				{
					FillChildSubnetNode(long.Parse(arrID[j].ToString()),tree,(TreeNode)arrNode[j],subnetView);
				}

				arrNode.Clear();
				arrID.Clear();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent must run before base.OnInit raises Init, or Page_Init would not
			// be attached in time.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
            this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion
    }
}
