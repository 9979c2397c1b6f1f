<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.LibraryOptions" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:Panel ID="OptionsPanel" runat="server">
    Title: <asp:Label ID="TitleLabel" runat="server" /><br>
    File: <asp:Label ID="PathLabel" runat="server" /><br>
    Folder: <asp:Label ID="FolderLabel" runat="server" /><br>
    <asp:Literal ID="PlayLink" runat="server" /> <asp:Literal ID="DownloadLink" runat="server" /><br>
    <asp:Button ID="DeleteButton" runat="server" Text="Delete" OnCommand="DeleteButton_Command" />
    <asp:Button ID="EditButton" runat="server" Text="Edit" OnCommand="EditButton_Command" />
    <asp:Button ID="MoveButton" runat="server" Text="Move" OnCommand="MoveButton_Command" />
    <asp:Button ID="ShowSqueezeButton" runat="server" Text="ShowSqueeze" OnCommand="ShowSqueezeButton_Command" />
    <asp:Button ID="SmartChaptersButton" runat="server" Text="Smart Chapters" OnCommand="SmartChaptersButton_Command" />
  </asp:Panel>
</form>
</body>
</html>
