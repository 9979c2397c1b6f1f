<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupVideoFolders" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:Panel ID="ListPanel" runat="server">
    <table id="ListTable" runat="server"><tr><td colspan="3"><b>Video Folders</b></td></tr></table>
    <asp:Button ID="CreateButton" runat="server" Text="Create a new Video Folder" CausesValidation="false" OnClick="CreateButton_Click" />
  </asp:Panel>
  <asp:Panel ID="NewOrEditPanel" runat="server" Visible="false">
    <b><asp:Literal ID="HeaderLiteral" runat="server" /></b><br>
    <b><asp:Literal ID="MainTitleLiteral" runat="server" /></b><br>
    <asp:Literal ID="MainTextLiteral" runat="server" /><br>
    Path: <asp:TextBox ID="PathText" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="PathText" ErrorMessage="Enter the path of the folder." />
    <asp:CustomValidator ID="Customvalidator1" runat="server" ControlToValidate="PathText" OnServerValidate="PathText_Validate" ErrorMessage="The folder does not exist." /><br>
    <asp:CheckBox ID="CreateDirCheck" runat="server" Text="Create the folder if it does not exist" /><br>
    Description: <asp:TextBox ID="txtDescription" runat="server" /><br>
    Include sub-folders: <asp:ListBox ID="RecurseBox" runat="server" Rows="1"><asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox><br>
    Manage the space of this folder: <asp:ListBox ID="ManageBox" runat="server" Rows="1"><asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></asp:ListBox><br>
    <asp:Button ID="SubmitFolderButton" runat="server" OnCommand="SubmitFolderButton_Command" />
  </asp:Panel>
</form>
</body>
</html>
