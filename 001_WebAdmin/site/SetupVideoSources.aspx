<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupVideoSources" %>
<html>
<head><title>Beyond TV Web Admin - Video Sources</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Video Sources</h3>
  <asp:Panel ID="SWWarning" runat="server" Visible="false"><asp:Label ID="SWWarningLabel" runat="server" Text="More than one tuner uses a software encoder: recording on several of them at once needs a fast computer." /></asp:Panel>
  <asp:Panel ID="Warning2" runat="server" Visible="false"><asp:Label ID="WarningLabel2" runat="server" Text="Your video source changes have not been applied yet." />
    <asp:Button ID="btnApplyChanges" runat="server" Text="Apply Changes" OnCommand="ApplyChanges_Click" /></asp:Panel>
  <asp:Panel ID="Warning" runat="server" Visible="false"><asp:Label ID="WarningLabel" runat="server" Text="A recording or a live TV session is in progress; applying the changes now will stop it." />
    <asp:Button ID="btnApplyChangesAnyway" runat="server" Text="Apply Changes Anyway" OnCommand="ApplyChangesAnyway_Click" /></asp:Panel>
  <table id="VideoSourceTable" runat="server"></table>
  <p>
    <asp:Button ID="CreateNewButton" runat="server" Text="Create New" OnCommand="CreateNew_Click" />
    <asp:Button ID="btnEnterLicense" runat="server" Text="Enter Tuner License" OnCommand="LicenseTuners_Click" />
  </p>
</form>
</body>
</html>
