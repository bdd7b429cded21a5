// Stand-in for the Internet Explorer WebControls TreeView (Microsoft.Web.UI.WebControls), which no
// package registry serves. It holds only what IP.aspx uses and renders the nodes as nested HTML:
// each node shows its image and its link, and a node with children opens and closes in the browser.
namespace Microsoft.Web.UI.WebControls
{
	using System.Collections;
	using System.Web.UI;

	public class TreeNodeCollection : CollectionBase
	{
		public void Add(TreeNode node) { List.Add(node); }
	}

	public class TreeNode
	{
		public string Text;
		public string ImageUrl;
		public string NavigateUrl;
		public string Target;
		public bool Expanded;
		public readonly TreeNodeCollection Nodes = new TreeNodeCollection();

		internal void Render(HtmlTextWriter writer, string target)
		{
			string label = (ImageUrl == null ? "" : "<img src=\"" + ImageUrl + "\" border=0> ")
				+ (NavigateUrl == null ? Text : "<a href=\"" + NavigateUrl + "\" target=\"" + (Target ?? target) + "\">" + Text + "</a>");
			if(Nodes.Count == 0)
			{
				writer.Write("<div>" + label + "</div>");
				return;
			}
			writer.Write("<details" + (Expanded ? " open" : "") + "><summary>" + label + "</summary><div style=\"margin-left:16px\">");
			foreach(TreeNode node in Nodes)
				node.Render(writer, Target ?? target);
			writer.Write("</div></details>");
		}
	}

	public class TreeView : Control
	{
		public string Target { get; set; }
		public readonly TreeNodeCollection Nodes = new TreeNodeCollection();

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div id=\"" + ClientID + "\">");
			foreach(TreeNode node in Nodes)
				node.Render(writer, Target);
			writer.Write("</div>");
		}
	}
}
