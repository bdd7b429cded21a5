<%@ Control Language="C#" Inherits="IPMAN.Title" AutoEventWireup="false" %>
<table id="Table3" runat="server" width="100%"><tr><td><b><asp:Label id="labTitle" runat="server" /></b></td></tr></table>
