<%@ Application Inherits="IPMAN.Global" %>
