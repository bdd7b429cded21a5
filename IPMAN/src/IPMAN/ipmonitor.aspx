<%@ Page Language="C#" Inherits="IPMAN.IpMonitor" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - IP monitor</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">IP Monitor</asp:Label></h3>
<p><asp:Label id="labRefresh" runat="server" /></p>
<asp:DataGrid id="ipMonitorGrid" runat="server" AutoGenerateColumns="false" DataKeyField="id">
<Columns>
<asp:TemplateColumn HeaderText="State"><ItemTemplate><%# Obsaza.Tools.GetStatePicture(Convert.ToByte(DataBinder.Eval(Container.DataItem, "state"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="IP Address"><ItemTemplate><%# Obsaza.IpAddr.intIp2dotIp(Convert.ToInt64(DataBinder.Eval(Container.DataItem, "ip"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="description" HeaderText="Description" />
<asp:BoundColumn DataField="pingcount" HeaderText="Pings" />
<asp:BoundColumn DataField="responsecount" HeaderText="Responses" />
<asp:BoundColumn DataField="lastresponse" HeaderText="Last Response" />
<asp:TemplateColumn><ItemTemplate><asp:Button runat="server" CommandName="Delete" Text="Delete" CausesValidation="false" /></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<table id="tableAddIp" runat="server">
<tr><td colspan="2"><asp:Label id="labAddMonitorIp" runat="server">Add a monitored IP</asp:Label></td></tr>
<tr><td><asp:Label id="labIpAddr" runat="server">IP Address</asp:Label></td>
<td><asp:TextBox id="txtIp" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtIp" ErrorMessage="*" />
<asp:RegularExpressionValidator id="validatorIp" runat="server" ControlToValidate="txtIp" ValidationExpression="((25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(25[0-5]|2[0-4]\d|1?\d?\d)" ErrorMessage="Invalid address" /></td></tr>
<tr><td><asp:Label id="labDescription" runat="server">Description</asp:Label></td><td><asp:TextBox id="txtDescription" runat="server" /></td></tr>
<tr><td colspan="2"><asp:Button id="btnAdd" runat="server" Text="Add" /></td></tr>
</table>
<asp:Button id="btnReset" runat="server" Text="Reset Counters" CausesValidation="false" />
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
