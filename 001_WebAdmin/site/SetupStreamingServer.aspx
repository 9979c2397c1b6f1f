<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupStreamingServer" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table>
    <tr id="EnabledRow" runat="server"><td>Streaming server:</td><td><asp:ListBox ID="StreamingServerEnabledBox" runat="server" Rows="1">
      <asp:ListItem Value="0">Disabled</asp:ListItem><asp:ListItem Value="1">Enabled</asp:ListItem></asp:ListBox></td></tr>
    <tr id="QualityRow" runat="server"><td>Streaming quality:</td><td><asp:ListBox ID="StreamingQualityBox" runat="server" Rows="1" AutoPostBack="true" />
      <asp:Label ID="QualityInfoLabel" runat="server" /></td></tr>
    <tr id="ForceTCPRow" runat="server"><td>Force TCP:</td><td><asp:ListBox ID="ForceTCPStreamingBox" runat="server" Rows="1">
      <asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox></td></tr>
    <tr id="FilePortRow" runat="server"><td>File streaming port:</td><td><asp:TextBox ID="StreamingServerPortText" runat="server" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="StreamingServerPortText" ErrorMessage="Enter a port." />
      <asp:RegularExpressionValidator ID="StreamingServerPortRegExValidator" runat="server" ControlToValidate="StreamingServerPortText" ValidationExpression="\d{1,5}" ErrorMessage="The port must be a number." /></td></tr>
    <tr><td><asp:Label ID="EnableStreamingHWLabel" runat="server" Text="Live TV streaming:" /></td><td><asp:ListBox ID="TVStreamingListBox" runat="server" Rows="1">
      <asp:ListItem Value="0">Disabled</asp:ListItem><asp:ListItem Value="1">Enabled</asp:ListItem></asp:ListBox></td></tr>
    <tr><td><asp:Label ID="StreamingPortHWLabel" runat="server" Text="Live TV streaming port:" /></td><td><asp:TextBox ID="LiveTVPortText" runat="server" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LiveTVPortText" ErrorMessage="Enter a port." />
      <asp:RegularExpressionValidator ID="LiveTVPortRegExValidator" runat="server" ControlToValidate="LiveTVPortText" ValidationExpression="\d{1,5}" ErrorMessage="The port must be a number." /></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" CausesValidation="false" />
</form>
</body>
</html>
