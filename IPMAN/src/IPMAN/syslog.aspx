<%@ Page Language="C#" Inherits="IPMAN.Syslog" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - syslog</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">Syslog</asp:Label></h3>
<asp:Label id="labSource1" runat="server">Source</asp:Label> <asp:DropDownList id="ddlSource" runat="server" />
<asp:Label id="labFacility1" runat="server">Facility</asp:Label> <asp:DropDownList id="ddlFacility" runat="server">
<asp:ListItem Value="-1">--All--</asp:ListItem>
<asp:ListItem Value="0">Kernel</asp:ListItem>
<asp:ListItem Value="1">User</asp:ListItem>
<asp:ListItem Value="2">Mail</asp:ListItem>
<asp:ListItem Value="3">Daemons</asp:ListItem>
<asp:ListItem Value="4">Auth</asp:ListItem>
<asp:ListItem Value="5">Syslog</asp:ListItem>
<asp:ListItem Value="6">LPR</asp:ListItem>
<asp:ListItem Value="7">News</asp:ListItem>
<asp:ListItem Value="8">UUCP</asp:ListItem>
<asp:ListItem Value="9">Cron</asp:ListItem>
<asp:ListItem Value="10">Security</asp:ListItem>
<asp:ListItem Value="11">FTP daemon</asp:ListItem>
<asp:ListItem Value="12">NTP</asp:ListItem>
<asp:ListItem Value="13">Log audit</asp:ListItem>
<asp:ListItem Value="14">Log alert</asp:ListItem>
<asp:ListItem Value="15">Clock daemon</asp:ListItem>
<asp:ListItem Value="16">Local0</asp:ListItem>
<asp:ListItem Value="17">Local1</asp:ListItem>
<asp:ListItem Value="18">Local2</asp:ListItem>
<asp:ListItem Value="19">Local3</asp:ListItem>
<asp:ListItem Value="20">Local4</asp:ListItem>
<asp:ListItem Value="21">Local5</asp:ListItem>
<asp:ListItem Value="22">Local6</asp:ListItem>
<asp:ListItem Value="23">Local7</asp:ListItem>
</asp:DropDownList>
<asp:Label id="labLevel1" runat="server">Level</asp:Label> <asp:DropDownList id="ddlLevel" runat="server">
<asp:ListItem Value="-1">--All--</asp:ListItem>
<asp:ListItem Value="0">Emergency</asp:ListItem>
<asp:ListItem Value="1">Alert</asp:ListItem>
<asp:ListItem Value="2">Critical</asp:ListItem>
<asp:ListItem Value="3">Error</asp:ListItem>
<asp:ListItem Value="4">Warning</asp:ListItem>
<asp:ListItem Value="5">Notice</asp:ListItem>
<asp:ListItem Value="6">Informational</asp:ListItem>
<asp:ListItem Value="7">Debug</asp:ListItem>
</asp:DropDownList>
<asp:Button id="btnFilter" runat="server" Text="Filter" />
<asp:DataGrid id="syslogGrid" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundColumn DataField="recvtime" HeaderText="Time" />
<asp:BoundColumn DataField="source" HeaderText="Source" />
<asp:TemplateColumn HeaderText="Facility"><ItemTemplate><%# Obsaza.Tools.GetFacilityString(Convert.ToInt32(DataBinder.Eval(Container.DataItem, "facility"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="Level"><ItemTemplate><%# Obsaza.Tools.GetLevelString(Convert.ToInt32(DataBinder.Eval(Container.DataItem, "level"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="message" HeaderText="Message" />
</Columns>
</asp:DataGrid>
<p><asp:Label id="labClearData" runat="server">Clear the messages older than</asp:Label>
<asp:DropDownList id="ddlDay" runat="server">
<asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="90">90</asp:ListItem>
</asp:DropDownList>
<asp:Label id="labDaysBefore" runat="server">days</asp:Label> <asp:Button id="btnClearData" runat="server" Text="Execute" /></p>
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
