<%@ Page Language="C#" Inherits="IPMAN.ChangePass" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - change password</title></head>
<body>
<form id="Form1" runat="server">
<h3><asp:Label id="labTitle" runat="server">Change Password</asp:Label></h3>
<table id="tabForm" runat="server">
<tr><td><asp:Label id="labSOldPassword" runat="server">Old Password:</asp:Label></td><td><asp:TextBox id="txtOldPwd" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="labSNewPassword" runat="server">New Password:</asp:Label></td><td><asp:TextBox id="txtNewPwd" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="labSConfirm" runat="server">Confirm:</asp:Label></td><td><asp:TextBox id="txtNewPwdConfirm" runat="server" TextMode="Password" /></td></tr>
</table>
<asp:Button id="btnChangePwd" runat="server" Text="Change" />
<p><asp:Label id="output" runat="server" ForeColor="Red" /></p>
</form>
</body>
</html>
