<%@ Page Language="C#" Inherits="IPMAN.Tools_dns" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - DNS lookup</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labSDnslookup" runat="server">DNS Lookup</asp:Label></h3>
<asp:TextBox id="txtHost" runat="server" /> <asp:Button id="btnResolve" runat="server" Text="Resolve" />
<p><asp:Label id="labDnsResolve" runat="server" /></p>
</form>
</body>
</html>
