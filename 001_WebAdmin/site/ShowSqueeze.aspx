<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.ShowSqueeze" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <p><asp:Label ID="InProgressLabel" runat="server" /></p>
  <p><asp:Label ID="TimeConstraintsLabel" runat="server" /> <asp:Button ID="EditConstraintButton" runat="server" Text="Edit" OnClick="EditConstraintButton_Click" /></p>
  <table id="JobTable" runat="server">
    <tr><th>Status</th><th>Job</th><th></th></tr>
  </table>
</form>
</body>
</html>
