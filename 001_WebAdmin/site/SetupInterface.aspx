<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupInterface" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="SuccessPanel" runat="server" Visible="false">The settings have been successfully saved.</asp:Panel>
  <table>
    <tr><td>True full screen resolution:</td><td><asp:ListBox ID="TrueFSResBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Start screen:</td><td><asp:ListBox ID="StartScreenBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Exit button:</td><td><asp:ListBox ID="FSExitBox" runat="server" Rows="1">
      <asp:ListItem Value="0">Exits Beyond TV</asp:ListItem><asp:ListItem Value="1">Goes back one screen</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Remote control mouse mode:</td><td><asp:ListBox ID="FSMouseBox" runat="server" Rows="1">
      <asp:ListItem Value="0">Off</asp:ListItem><asp:ListItem Value="1">On</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>HUD timeout (seconds):</td><td><asp:ListBox ID="HudTimeoutBox" runat="server" Rows="1">
      <asp:ListItem>2.0</asp:ListItem><asp:ListItem>3.0</asp:ListItem><asp:ListItem>5.0</asp:ListItem><asp:ListItem>10.0</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Guide timeout (seconds):</td><td><asp:ListBox ID="GuideTimeoutBox" runat="server" Rows="1">
      <asp:ListItem>2.0</asp:ListItem><asp:ListItem>3.0</asp:ListItem><asp:ListItem>5.0</asp:ListItem><asp:ListItem>10.0</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Return to Live TV after idle:</td><td><asp:ListBox ID="ScreenSaverBox" runat="server" Rows="1" /></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
</form>
</body>
</html>
