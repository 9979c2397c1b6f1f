<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupQualities" %>
<html>
<head><title>Beyond TV Web Admin - Recording Qualities</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Recording Qualities</h3>
  <table id="ProfileTable" runat="server"></table>
  <p><asp:Button ID="CreateNewButton" runat="server" Text="Create New" OnCommand="CreateNew_Command" /></p>
</form>
</body>
</html>
