<%@ Page Language="C#" Inherits="IPMAN.usergroup" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - groups</title></head>
<body>
<form id="Form1" runat="server">
<asp:DataGrid id="groupGrid" runat="server" />
</form>
</body>
</html>
