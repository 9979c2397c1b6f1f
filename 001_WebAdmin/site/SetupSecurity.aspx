<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupSecurity" EnableEventValidation="false" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  Security: <asp:ListBox ID="SecurityBox" runat="server" Rows="1" AutoPostBack="true">
    <asp:ListItem Value="FALSE">Off</asp:ListItem>
    <asp:ListItem Value="TRUE">On</asp:ListItem>
  </asp:ListBox>
  <a id="ChangeExistingPasswordAnchor" runat="server" visible="false">Change password</a>
  <asp:Panel ID="PasswordPanel" runat="server" Visible="false">
    New password: <asp:TextBox ID="NewPasswordText" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="NewPasswordText" ErrorMessage="Enter a password." EnableClientScript="false" />
    Confirm: <asp:TextBox ID="ConfirmNewPasswordText" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ConfirmNewPasswordText" ErrorMessage="Confirm the password." EnableClientScript="false" />
  </asp:Panel>
  <asp:Panel ID="ChangePasswordPanel" runat="server" Visible="false">
    Current password: <asp:TextBox ID="CurrentPasswordText" runat="server" TextMode="Password" />
    New password: <asp:TextBox ID="NewChangePasswordText" runat="server" TextMode="Password" />
    Confirm: <asp:TextBox ID="ConfirmChangeNewPasswordText" runat="server" TextMode="Password" />
  </asp:Panel>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Clicked" />
</form>
</body>
</html>
