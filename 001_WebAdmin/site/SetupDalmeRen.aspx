<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupDalmeRen" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table>
    <tr id="ProgramGuideInfoRow" runat="server"><td>Program guide</td><td><asp:LinkButton ID="DLProgramGuideLink" runat="server" Text="Download the program guide now" OnClick="DLProgramGuideLink_Click" /></td></tr>
    <tr><td>Use a personal guide</td><td><asp:CheckBox ID="PersonalGuideCheck" runat="server" AutoPostBack="true" OnCheckedChanged="PersonalGuideCheck_Changed" /> <asp:TextBox ID="TVListingsURL" runat="server" /></td></tr>
    <tr><td>Guide updates</td><td><asp:ListBox ID="EnableAutoUpdatesBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="EnableAutoUpdatesBox_Changed"><asp:ListItem Value="0" Text="Manual" /><asp:ListItem Value="2" Text="Automatic" /></asp:ListBox></td></tr>
    <tr id="ManageAccountRow" runat="server"><td>Account</td><td><a id="ManageLink" runat="server">Manage your account</a></td></tr>
    <tr id="RemoteRecordingsRow" runat="server"><td>Remote recordings</td><td><asp:LinkButton ID="DLRemoteRecordingLink" runat="server" Text="Update remote recordings now" OnClick="DLRemoteRecordingLink_Click" />
      <asp:Panel ID="RemoteRecordingsPanel" runat="server" Visible="false">Upgrade Beyond TV to schedule recordings from anywhere.</asp:Panel></td></tr>
    <tr id="EnableRemoteRecordingsRow" runat="server"><td>Download remote recordings</td><td><asp:ListBox ID="lbAutoDownloadRemote" runat="server" Rows="1"><asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox>
      <asp:Panel ID="RemoteRecordingsPanel2" runat="server" Visible="false">Upgrade Beyond TV to download remote recordings.</asp:Panel></td></tr>
    <tr><td>Remote recordings at highest priority</td><td><asp:ListBox ID="lbRecPriority" runat="server" Rows="1"><asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox>
      <asp:Panel ID="RecPriorityUpgradePanel" runat="server" Visible="false">Upgrade Beyond TV to give remote recordings priority.</asp:Panel></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
</form>
</body>
</html>
