<%@ Page Language="C#" Inherits="IPMAN.subnet_edit" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - manage subnet</title></head>
<body>
<form id="Form1" runat="server">
<asp:HyperLink id="lnkBack" runat="server">Back</asp:HyperLink>
<table>
<tr><td><asp:Label id="labSIpRange" runat="server">IP Range</asp:Label></td><td><asp:Label id="labStartIp" runat="server" /> - <asp:Label id="labEndIp" runat="server" /></td></tr>
<tr><td><asp:Label id="labSType" runat="server">Type</asp:Label></td><td><asp:Label id="labType" runat="server" /></td></tr>
<tr><td><asp:Label id="labSMask" runat="server">Mask</asp:Label></td><td><asp:Label id="labMask" runat="server" /></td></tr>
<tr><td><asp:Label id="labSIpNumber" runat="server">IP Number</asp:Label></td><td><asp:Label id="labIpNumber" runat="server" /></td></tr>
<tr><td><asp:Label id="labSDescription" runat="server">Description:</asp:Label></td><td></td></tr>
</table>
<p><asp:Label id="labSUpateDescription" runat="server">Update the description:</asp:Label>
<asp:TextBox id="txtDescription" runat="server" /> <asp:Button id="btnUpdate" runat="server" Text="Update" /></p>
<p><asp:Label id="labSScanSubnet" runat="server">Scan the network:</asp:Label>
<asp:CheckBox id="chkGetDns" runat="server" Text="Get host names" /> <asp:Button id="btnScan" runat="server" Text="Scan" />
<asp:Label id="labScan" runat="server" /></p>
<p><asp:Label id="labSSubnetting" runat="server">Subnetting:</asp:Label> <asp:Label id="labSubnetState" runat="server" /></p>
<asp:DataGrid id="subnetGrid" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:TemplateColumn HeaderText="Start Address"><ItemTemplate><%# Obsaza.IpAddr.intIp2dotIp(Convert.ToInt64(DataBinder.Eval(Container.DataItem, "startip"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="End Address"><ItemTemplate><%# Obsaza.IpAddr.intIp2dotIp(Convert.ToInt64(DataBinder.Eval(Container.DataItem, "endip"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="description" HeaderText="Description" />
</Columns>
</asp:DataGrid>
<asp:Button id="btnDelSubnet" runat="server" Text="Delete the subnets" />
<table id="tabForm" runat="server">
<tr><td><asp:Label id="labSSubnettingMethod" runat="server">Subnetting method:</asp:Label></td>
<td><asp:DropDownList id="lisMethod" runat="server" AutoPostBack="true">
<asp:ListItem Value="0">By mask</asp:ListItem>
<asp:ListItem Value="1">By number of subnets</asp:ListItem>
</asp:DropDownList></td></tr>
<tr><td><asp:Label id="labPrompt" runat="server">Mask</asp:Label></td>
<td><asp:DropDownList id="ddlMask" runat="server" /><asp:DropDownList id="ddlChildNetNumber" runat="server" /></td></tr>
<tr><td><asp:Label id="labSGenForm" runat="server">Generate the subnet form:</asp:Label></td><td><asp:Button id="btnGenForm" runat="server" Text="Generate" /></td></tr>
<tr><td><asp:Label id="labSSubnetsNumber" runat="server">Number of Subnets:</asp:Label></td><td><asp:Label id="labSubnetNumber" runat="server">0</asp:Label></td></tr>
<tr><td colspan="2"><asp:Panel id="pnlNetList" runat="server" /><input type="submit" id="SubmitSplit" runat="server" value="Split" /></td></tr>
</table>
<asp:Panel id="pnlSplitOver" runat="server" Visible="false"><asp:Label id="labOverInfo" runat="server">The network was split.</asp:Label></asp:Panel>
<p><asp:Label id="labSDeleteNetwork" runat="server">Delete this network:</asp:Label> <asp:Button id="btnDelRootNet" runat="server" Text="Delete Network" /></p>
<asp:Label id="output" runat="server" ForeColor="Red" />
</form>
</body>
</html>
