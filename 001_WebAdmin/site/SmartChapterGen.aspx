<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SmartChapterGen" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  Title: <asp:Label ID="TitleLabel" runat="server" /><br />
  Path: <asp:Label ID="PathLabel" runat="server" /><br />
  Folder: <asp:Label ID="VideoFolderLabel" runat="server" /><br />
  When: <asp:ListBox ID="NowLaterBox" runat="server" Rows="1"><asp:ListItem Value="0" Text="Later" /><asp:ListItem Value="1" Text="Now" /></asp:ListBox>
  <asp:Button ID="SubmitButton" runat="server" Text="Create Smart Chapters" OnClick="SubmitButton_Click" />
</form>
</body>
</html>
