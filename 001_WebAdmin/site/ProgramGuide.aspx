<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.ProgramGuide" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="IFramePanel" runat="server"><iframe src="<%= url %>" width="100%" height="600"></iframe></asp:Panel>
  <asp:Panel ID="NoProgramGuidePanel" runat="server"><asp:Label ID="MessageLabel" runat="server" /> <asp:Literal ID="LinkLiteral" runat="server" /></asp:Panel>
</form>
</body>
</html>
