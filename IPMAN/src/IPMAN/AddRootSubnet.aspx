<%@ Page Language="C#" Inherits="IPMAN.AddRootSubnet" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - add subnet</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">Add Subnet</asp:Label></h3>
<asp:Panel id="panelInputForm" runat="server">
<table>
<tr><td><asp:Label id="labSStartIp" runat="server">Start Address</asp:Label></td>
<td><asp:TextBox id="txtStartIp" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtStartIp" ErrorMessage="*" />
<asp:RegularExpressionValidator id="RegularExpressionValidator1" runat="server" ControlToValidate="txtStartIp" ValidationExpression="((25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(25[0-5]|2[0-4]\d|1?\d?\d)" ErrorMessage="Invalid address" /></td></tr>
<tr><td><asp:Label id="labSMask" runat="server">Mask</asp:Label></td>
<td><asp:DropDownList id="ddlMask" runat="server">
<asp:ListItem Value="8">8 (255.0.0.0)</asp:ListItem>
<asp:ListItem Value="9">9 (255.128.0.0)</asp:ListItem>
<asp:ListItem Value="10">10 (255.192.0.0)</asp:ListItem>
<asp:ListItem Value="11">11 (255.224.0.0)</asp:ListItem>
<asp:ListItem Value="12">12 (255.240.0.0)</asp:ListItem>
<asp:ListItem Value="13">13 (255.248.0.0)</asp:ListItem>
<asp:ListItem Value="14">14 (255.252.0.0)</asp:ListItem>
<asp:ListItem Value="15">15 (255.254.0.0)</asp:ListItem>
<asp:ListItem Value="16">16 (255.255.0.0)</asp:ListItem>
<asp:ListItem Value="17">17 (255.255.128.0)</asp:ListItem>
<asp:ListItem Value="18">18 (255.255.192.0)</asp:ListItem>
<asp:ListItem Value="19">19 (255.255.224.0)</asp:ListItem>
<asp:ListItem Value="20">20 (255.255.240.0)</asp:ListItem>
<asp:ListItem Value="21">21 (255.255.248.0)</asp:ListItem>
<asp:ListItem Value="22">22 (255.255.252.0)</asp:ListItem>
<asp:ListItem Value="23">23 (255.255.254.0)</asp:ListItem>
<asp:ListItem Value="24">24 (255.255.255.0)</asp:ListItem>
<asp:ListItem Value="25">25 (255.255.255.128)</asp:ListItem>
<asp:ListItem Value="26">26 (255.255.255.192)</asp:ListItem>
<asp:ListItem Value="27">27 (255.255.255.224)</asp:ListItem>
<asp:ListItem Value="28">28 (255.255.255.240)</asp:ListItem>
<asp:ListItem Value="29">29 (255.255.255.248)</asp:ListItem>
<asp:ListItem Value="30">30 (255.255.255.252)</asp:ListItem>
</asp:DropDownList>
<asp:Button id="btnComputeEndIp" runat="server" Text="Compute End Address" /></td></tr>
<tr><td><asp:Label id="labSEndIp" runat="server">End Address</asp:Label></td><td><asp:Label id="labEndIp" runat="server" /></td></tr>
<tr><td><asp:Label id="labIpNumber" runat="server">IP Number</asp:Label></td><td><asp:Label id="labIpNum" runat="server">0</asp:Label></td></tr>
<tr><td><asp:Label id="labSDescription" runat="server">Description</asp:Label></td><td><asp:TextBox id="txtDescription" runat="server" /></td></tr>
</table>
<asp:Button id="btnAddRootSubnet" runat="server" Text="Next >>" />
</asp:Panel>
<asp:Panel id="panelConfirm" runat="server" Visible="false">
<p><asp:Label id="labConfirm" runat="server">Please confirm the new network:</asp:Label></p>
<table>
<tr><td><asp:Label id="labSStartIp1" runat="server">Start Address</asp:Label></td><td><asp:Label id="labStartIp1" runat="server" /></td></tr>
<tr><td><asp:Label id="labSMask1" runat="server">Mask</asp:Label></td><td><asp:Label id="labMask1" runat="server" /></td></tr>
<tr><td><asp:Label id="labSEndIp1" runat="server">End Address</asp:Label></td><td><asp:Label id="labEndIp1" runat="server" /></td></tr>
<tr><td><asp:Label id="labSIpNumber1" runat="server">IP Number</asp:Label></td><td><asp:Label id="labIpNumber1" runat="server" /></td></tr>
<tr><td><asp:Label id="labSDescription1" runat="server">Description</asp:Label></td><td><asp:Label id="labDescription1" runat="server" /></td></tr>
</table>
<asp:Button id="btnBack" runat="server" Text="<< Previous" CausesValidation="false" />
<asp:Button id="btnConfirm" runat="server" Text="Add" CausesValidation="false" />
</asp:Panel>
<asp:Panel id="pnlAddOver" runat="server" Visible="false"><asp:Label id="labAddOver" runat="server">The network was added.</asp:Label></asp:Panel>
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
