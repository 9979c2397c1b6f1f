<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.Log" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Literal ID="Literal1" runat="server" />
</form>
</body>
</html>
