<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupWebServer" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table>
    <tr><td>Port forwarding:</td><td><asp:ListBox ID="PortForwarderBox" runat="server" Rows="1">
      <asp:ListItem Value="TRUE">Enabled</asp:ListItem><asp:ListItem Value="FALSE">Disabled</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Create download links:</td><td><asp:ListBox ID="CreateDownloadLinksBox" runat="server" Rows="1">
      <asp:ListItem Value="TRUE">Yes</asp:ListItem><asp:ListItem Value="FALSE">No</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Web Admin port:</td><td><asp:TextBox ID="HTTPAdminPortText" runat="server" />
      <asp:CustomValidator ID="HTTPAdminPortTextValidator" runat="server" ControlToValidate="HTTPAdminPortText" OnServerValidate="HTTPAdminPortText_Validate" /></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" CausesValidation="false" />
</form>
</body>
</html>
