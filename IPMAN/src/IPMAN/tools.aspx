<%@ Page Language="C#" Inherits="IPMAN.Tools" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - subnet calculator</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labSSubnetCalc" runat="server">Subnet Calculator</asp:Label></h3>
<table>
<tr><td><asp:Label id="labSNetworkAddress" runat="server">Network Address:</asp:Label></td>
<td><asp:TextBox id="txtIp" runat="server" />
<asp:RegularExpressionValidator id="validatorIp" runat="server" ControlToValidate="txtIp" ValidationExpression="((25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(25[0-5]|2[0-4]\d|1?\d?\d)" ErrorMessage="Invalid address" /></td></tr>
<tr><td><asp:Label id="labSSubnetMask" runat="server">Subnet Mask:</asp:Label></td>
<td><asp:DropDownList id="ddlNetMask" runat="server" AutoPostBack="true">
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
</asp:DropDownList> <asp:Button id="btnCompute" runat="server" Text="Compute" /></td></tr>
<tr><td><asp:Label id="labsStartIp" runat="server">Start IP:</asp:Label></td><td><asp:Label id="labStartIp" runat="server" /></td></tr>
<tr><td><asp:Label id="labSEndIp" runat="server">End IP:</asp:Label></td><td><asp:Label id="labEndIp" runat="server" /></td></tr>
<tr><td><asp:Label id="labSIpNumber" runat="server">IP Number:</asp:Label></td><td><asp:Label id="labIpNumber" runat="server" /></td></tr>
<tr><td><asp:Label id="labSSubnettingMask" runat="server">Subnetting Mask:</asp:Label></td>
<td><asp:DropDownList id="ddlSubnetMask" runat="server" /> <asp:Button id="btnGetSubnets" runat="server" Text="Get Subnets" CausesValidation="false" /></td></tr>
<tr><td><asp:Label id="labSSubnetsNumber" runat="server">Number of Subnets:</asp:Label></td><td><asp:Label id="labSubnetNumber" runat="server" /></td></tr>
<tr><td><asp:Label id="labSIpNumberPerSubnet" runat="server">IP Number per Subnet:</asp:Label></td><td><asp:Label id="labIpNumberPerSubnet" runat="server" /></td></tr>
</table>
<asp:Table id="tblSubnet" runat="server" GridLines="Both" />
</form>
</body>
</html>
