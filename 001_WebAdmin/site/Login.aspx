<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.Login" %>
<html>
<head><title>Beyond TV Web Admin - Login</title></head>
<body>
<form id="LoginForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  User name: <asp:TextBox ID="UsernameText" runat="server" /><br />
  Password: <asp:TextBox ID="PasswordText" runat="server" TextMode="Password" /><br />
  <asp:Button ID="SubmitButton" runat="server" Text="Login" OnClick="SubmitButton_Click" />
</form>
</body>
</html>
