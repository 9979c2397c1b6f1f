<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupExpiration" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:Panel ID="DrivePanel" runat="server">
    <table id="DriveTable" runat="server"><tr><td colspan="3"><b>Drives</b></td></tr></table>
    <asp:Button ID="SettingsButton" runat="server" Text="Settings" CausesValidation="false" OnClick="SettingsButton_Click" />
  </asp:Panel>
  <asp:Panel ID="EditPanel" runat="server" Visible="false">
    Drive: <asp:Label ID="DriveLabel" runat="server" /><br>
    Total Disk Space: <asp:Label ID="TotalSpaceLabel" runat="server" /><br>
    Total Free Space: <asp:Label ID="TotalFreeSpaceLabel" runat="server" /><br>
    In Use: <asp:Label ID="InUseLabel" runat="server" /><br>
    Available: <asp:Label ID="AvailableLabel" runat="server" /><br>
    <table>
      <tr><td>Limit the space recordings use:</td><td><asp:ListBox ID="MaxSpaceBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="MaxMinSpaceBox_Changed"><asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox></td></tr>
      <tr id="MaxSpaceRow" runat="server"><td>Use up to (MB):</td><td><asp:TextBox ID="MaxSpaceText" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="MaxSpaceText" ErrorMessage="Enter a size in MB." />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="MaxSpaceText" ValidationExpression="\d{1,9}" ErrorMessage="The size must be a whole number of MB." /></td></tr>
      <tr><td>Keep free space on the drive:</td><td><asp:ListBox ID="MinSpaceBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="MaxMinSpaceBox_Changed"><asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox></td></tr>
      <tr id="MinSpaceRow" runat="server"><td>Leave at least (MB):</td><td><asp:TextBox ID="MinSpaceText" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="MinSpaceText" ErrorMessage="Enter a size in MB." />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="MinSpaceText" ValidationExpression="\d{1,9}" ErrorMessage="The size must be a whole number of MB." /></td></tr>
    </table>
    <asp:Button ID="ApplyLimitsButton" runat="server" Text="Apply" OnClick="ApplyLimitsButton_Click" />
  </asp:Panel>
</form>
</body>
</html>
