<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.LibraryMove" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /><br>
    <asp:Button ID="LibraryButton" runat="server" Text="Library" OnClick="LibraryButton_Click" /></asp:Panel>
  <asp:Panel ID="MovePanel" runat="server">
    Title: <asp:Label ID="TitleLabel" runat="server" /><br>
    File: <asp:Label ID="PathLabel" runat="server" /><br>
    Folder: <asp:Label ID="FolderLabel" runat="server" /><br>
    Move to: <asp:ListBox ID="TargetFolderBox" runat="server" Rows="5" /><br>
    <asp:Button ID="SubmitButton" runat="server" Text="Move" OnClick="SubmitButton_Click" />
    <asp:Button ID="BackButton" runat="server" Text="Back" OnClick="BackButton_Click" />
  </asp:Panel>
</form>
</body>
</html>
