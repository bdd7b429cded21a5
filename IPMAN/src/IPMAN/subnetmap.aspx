<%@ Page Language="C#" Inherits="IPMAN.subnetmap" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - subnet map</title></head>
<body>
<h3><asp:Label id="labTitle" runat="server">Subnet Map</asp:Label></h3>
<asp:Label id="labSubnetMap" runat="server" />
</body>
</html>
