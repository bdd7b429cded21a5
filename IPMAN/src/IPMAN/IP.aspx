<%@ Page Language="C#" Inherits="IPMAN.IP" AutoEventWireup="false" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="Microsoft.Web.UI.WebControls" %>
<html>
<head><title>IPMAN - subnets</title></head>
<body>
<form id="form1" runat="server">
<iewc:TreeView id="subnetTree" runat="server" Target="right" />
<asp:Label id="output" runat="server" />
</form>
</body>
</html>
