<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupMisc" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table>
    <tr><td>Taskbar menu opens:</td><td><asp:ListBox ID="WebAdminBox" runat="server" Rows="1">
      <asp:ListItem Value="0">Beyond TV settings</asp:ListItem><asp:ListItem Value="1">Web Admin</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Log to file:</td><td><asp:ListBox ID="LogToFileBox" runat="server" Rows="1">
      <asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Archive command:</td><td><asp:TextBox ID="ArchiveCommandText" runat="server" /></td></tr>
    <tr><td>Start with Windows:</td><td><asp:ListBox ID="StartupInterface" runat="server" Rows="1">
      <asp:ListItem Value="0">Nothing</asp:ListItem><asp:ListItem Value="1">Beyond TV Agent</asp:ListItem><asp:ListItem Value="2">Beyond TV full screen</asp:ListItem></asp:ListBox></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" CausesValidation="false" />
  <p><asp:Label ID="UPnPStatus" runat="server" /> <asp:Button ID="UPnPButton" runat="server" OnClick="UPnPButton_Click" CausesValidation="false" /></p>
</form>
</body>
</html>
