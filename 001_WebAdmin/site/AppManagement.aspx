<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.AppManagement" %>
<html>
<body id="_body" runat="server"><div id="content">
<form id="MainForm" runat="server">
  <p><asp:Literal ID="Literal1" runat="server" /></p>
  <asp:Button ID="ButtonStartup" runat="server" Text="Start Beyond TV" />
  <asp:Button ID="ButtonShutdown" runat="server" Text="Shut Down Beyond TV" />
  <asp:Button ID="ButtonTerminate" runat="server" Text="Terminate Beyond TV" />
  <asp:Button ID="btnRefresh" runat="server" Text="Refresh" />
</form>
</body>
</html>
