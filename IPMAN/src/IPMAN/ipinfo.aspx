<%@ Page Language="C#" Inherits="IPMAN.ipinfo" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - IP information</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">IP Information</asp:Label></h3>
<asp:HyperLink id="lnkBack" runat="server">Back</asp:HyperLink>
<table>
<tr><td><asp:Label id="labIp1" runat="server">IP Address</asp:Label></td><td><asp:Label id="labIP" runat="server" /></td></tr>
<tr><td><asp:Label id="labState1" runat="server">State</asp:Label></td><td><asp:DropDownList id="ddlState" runat="server">
<asp:ListItem Value="0">Idle</asp:ListItem><asp:ListItem Value="1">Used</asp:ListItem><asp:ListItem Value="2">Reserved</asp:ListItem>
</asp:DropDownList></td></tr>
<tr><td><asp:Label id="labHostname1" runat="server">Host Name</asp:Label></td><td><asp:TextBox id="txtDns" runat="server" /></td></tr>
<tr><td><asp:Label id="labMac1" runat="server">MAC</asp:Label></td><td><asp:TextBox id="txtMac" runat="server" /></td></tr>
<tr><td><asp:Label id="labDescription1" runat="server">Description</asp:Label></td><td><asp:TextBox id="txtDescription" runat="server" /></td></tr>
<tr><td><asp:Label id="labUser1" runat="server">User</asp:Label></td><td><asp:TextBox id="txtUser" runat="server" /></td></tr>
<tr><td><asp:Label id="labLocation1" runat="server">Location</asp:Label></td><td><asp:TextBox id="txtLocation" runat="server" /></td></tr>
<tr><td><asp:Label id="labPhone1" runat="server">Phone</asp:Label></td><td><asp:TextBox id="txtPhone" runat="server" /></td></tr>
<tr><td><asp:Label id="labEMail1" runat="server">E-Mail</asp:Label></td><td><asp:TextBox id="txtEMail" runat="server" /></td></tr>
<tr><td><asp:Label id="labConnectingDevice1" runat="server">Connecting Device</asp:Label></td><td><asp:TextBox id="txtConnectingDevice" runat="server" /></td></tr>
<tr><td><asp:Label id="labDeviceType1" runat="server">Device Type</asp:Label></td><td><asp:TextBox id="txtDeviceType" runat="server" /></td></tr>
<tr><td><asp:Label id="labCPU1" runat="server">CPU</asp:Label></td><td><asp:TextBox id="txtCPU" runat="server" /></td></tr>
<tr><td><asp:Label id="labMEM1" runat="server">Memory</asp:Label></td><td><asp:TextBox id="txtMEM" runat="server" /></td></tr>
<tr><td><asp:Label id="labHardDisk1" runat="server">Hard Disk</asp:Label></td><td><asp:TextBox id="txtHardDisk" runat="server" /></td></tr>
<tr><td><asp:Label id="labCD1" runat="server">CD/DVD</asp:Label></td><td><asp:TextBox id="txtCD" runat="server" /></td></tr>
<tr><td><asp:Label id="labMonitor1" runat="server">Monitor</asp:Label></td><td><asp:TextBox id="txtMonitor" runat="server" /></td></tr>
<tr><td><asp:Label id="labNetworkInterface1" runat="server">Network Interface</asp:Label></td><td><asp:TextBox id="txtNetworkInterface" runat="server" /></td></tr>
<tr><td><asp:Label id="labOS1" runat="server">OS</asp:Label></td><td><asp:TextBox id="txtOS" runat="server" /></td></tr>
</table>
<asp:Button id="btnUpdate" runat="server" Text="Update" /> <asp:Button id="btnDelete" runat="server" Text="Delete" />
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
