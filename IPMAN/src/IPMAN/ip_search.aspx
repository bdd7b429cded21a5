<%@ Page Language="C#" Inherits="IPMAN.ip_search" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - search</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">Search IP</asp:Label></h3>
<asp:TextBox id="txtContent" runat="server" /> <asp:Button id="btnSearch" runat="server" Text="Search" />
<p><asp:Label id="labResult" runat="server" /></p>
<asp:DataGrid id="resultGrid" runat="server" AutoGenerateColumns="false" DataKeyField="ip">
<Columns>
<asp:TemplateColumn HeaderText="IP Address"><ItemTemplate><a href='ipinfo.aspx?ip=<%# DataBinder.Eval(Container.DataItem, "ip") %>'><%# Obsaza.IpAddr.intIp2dotIp(Convert.ToInt64(DataBinder.Eval(Container.DataItem, "ip"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="State"><ItemTemplate><%# GetStatePicture(Convert.ToByte(DataBinder.Eval(Container.DataItem, "state"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="dns" HeaderText="DNS" />
<asp:BoundColumn DataField="description" HeaderText="Description" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
