<%@ Page Language="C#" Inherits="IPMAN.index" AutoEventWireup="false" %>
<html>
<head><title>IPMAN</title></head>
<body>
<form id="form1" runat="server">
<h2><asp:Label id="labProductName" runat="server">IP Address Manager</asp:Label></h2>
<p><asp:Label id="labLicense" runat="server" /></p>
<p><asp:ImageButton id="btnChinse" runat="server" ImageUrl="images/chinese.gif" AlternateText="中文" />
<asp:ImageButton id="btnEnglish" runat="server" ImageUrl="images/english.gif" AlternateText="English" /></p>
<p><asp:Label id="labPassword" runat="server">Password:</asp:Label>
<asp:TextBox id="txtPassword" runat="server" TextMode="Password" />
<asp:Button id="btnLogin" runat="server" Text="Login" />
<asp:Button id="btnLogout" runat="server" Text="Logout" /></p>
<p><asp:Label id="output" runat="server" /></p>
<ul>
<li><asp:HyperLink id="lnkIpManage" runat="server" NavigateUrl="ipmanage.htm">IP Management</asp:HyperLink></li>
<li><asp:HyperLink id="lnkDns" runat="server" NavigateUrl="dns.aspx">DNS Lookup</asp:HyperLink></li>
<li><asp:HyperLink id="lnkSubnetCalc" runat="server" NavigateUrl="tools.aspx">Subnet Calculator</asp:HyperLink></li>
<li><asp:HyperLink id="lnkIpMonitor" runat="server" NavigateUrl="ipmonitor.aspx">IP Monitor</asp:HyperLink></li>
<li><asp:HyperLink id="lnkSyslog" runat="server" NavigateUrl="syslog.aspx">Syslog</asp:HyperLink></li>
<li><asp:HyperLink id="lnkChangePass" runat="server" NavigateUrl="ChangePass.aspx">Change Password</asp:HyperLink></li>
</ul>
</form>
</body>
</html>
