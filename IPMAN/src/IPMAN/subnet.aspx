<%@ Page Language="C#" Inherits="IPMAN.subnet" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - subnet</title></head>
<body>
<form id="Form1" runat="server">
<input type="hidden" id="hidSubnetId" runat="server" />
<h3><asp:Label id="labStaticNetInfo" runat="server">Network Information</asp:Label>
<asp:LinkButton id="lnkbtnEditSubnet" runat="server">Manage</asp:LinkButton></h3>
<table>
<tr><td><asp:Label id="labStaticIpRange" runat="server">IP Range</asp:Label></td><td><asp:Label id="labStartIp" runat="server" /> - <asp:Label id="labEndIp" runat="server" /></td></tr>
<tr><td><asp:Label id="labStaticType" runat="server">Type</asp:Label></td><td><asp:Label id="labType" runat="server" /></td></tr>
<tr><td><asp:Label id="labStaticMask" runat="server">Mask</asp:Label></td><td><asp:Label id="labMask" runat="server" /></td></tr>
<tr><td><asp:Label id="labStaticIpNumber" runat="server">IP Number</asp:Label></td><td><asp:Label id="labIpNumber" runat="server" /></td></tr>
<tr><td><asp:Label id="labStaticDescription" runat="server">Description</asp:Label></td><td><asp:Label id="labDescription" runat="server" /></td></tr>
</table>
<h3><asp:Label id="labStaticIpList" runat="server">IP List</asp:Label></h3>
<asp:DropDownList id="ddlToDisplay" runat="server" AutoPostBack="true">
<asp:ListItem Value="0">All addresses</asp:ListItem>
<asp:ListItem Value="1">Used addresses</asp:ListItem>
<asp:ListItem Value="2">Free addresses</asp:ListItem>
</asp:DropDownList>
<asp:DropDownList id="ddlPage" runat="server" AutoPostBack="true" />
<asp:Label id="labIpGrid" runat="server" />
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
