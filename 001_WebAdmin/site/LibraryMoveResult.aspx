<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.LibraryMoveResult" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Literal ID="Literal1" runat="server" /><br>
  <a href="/Library.aspx">Library</a>
</form>
</body>
</html>
