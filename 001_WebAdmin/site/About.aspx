<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.About" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h2>About Beyond TV</h2>
  <p><asp:Literal ID="Literal1" runat="server" /></p>
</form>
</body>
</html>
