<%@ Page Language="C#" Inherits="IPMAN.Test" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc1" TagName="Title" Src="title_user_va.ascx" %>
<html>
<head><title>IPMAN - test</title></head>
<body>
<uc1:Title id="Title1" runat="server" Text="Title control test" />
</body>
</html>
