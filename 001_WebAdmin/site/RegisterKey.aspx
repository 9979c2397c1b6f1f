<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.RegisterKey" %>
<html>
<head><title>Beyond TV Web Admin - Register</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Register Beyond TV</h3>
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:Panel ID="ProductKeyPanel" runat="server">Product Key:
    <asp:TextBox ID="ProductKey1Text" runat="server" Columns="5" />-<asp:TextBox ID="ProductKey2Text" runat="server" Columns="5" />-<asp:TextBox ID="ProductKey3Text" runat="server" Columns="5" />-<asp:TextBox ID="ProductKey4Text" runat="server" Columns="5" />-<asp:TextBox ID="ProductKey5Text" runat="server" Columns="5" />-<asp:TextBox ID="ProductKey6Text" runat="server" Columns="5" />
    <asp:Button ID="PasteButton" runat="server" Text="Paste" OnClientClick="return false;" />
    <asp:Button ID="SubmitButton" runat="server" Text="Register" OnClick="SubmitButton_Click" />
  </asp:Panel>
  <asp:Label ID="InvisibleLabel" runat="server" Visible="false" />
</form>
</body>
</html>
