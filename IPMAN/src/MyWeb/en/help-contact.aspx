<%@ Page Language="C#" Inherits="MyWeb.en.help_contact" AutoEventWireup="false" %>
<html>
<head><title>IPMAN - contact</title></head>
<body>
<h3>Contact</h3>
<p>For help with IPMAN, please contact the administrator of your network.</p>
</body>
</html>
