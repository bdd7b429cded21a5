<%@ Page Language="C#" Inherits="IPMAN.authen_err" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - not logged in</title></head>
<body>
<p><asp:Label id="labAuthenErr" runat="server">You are not logged in as the administrator.</asp:Label></p>
<p><a href="index.aspx" target="_top">index.aspx</a></p>
</body>
</html>
