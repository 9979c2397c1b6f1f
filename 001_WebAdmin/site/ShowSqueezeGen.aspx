<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.ShowSqueezeGen" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <input type="hidden" id="hiddenFullName" runat="server" />
  <input type="hidden" id="hiddenWindowsMedia" runat="server" />
  <input type="hidden" id="hiddenDIVX" runat="server" />
  <table id="JobTable" runat="server">
    <tr><td>Title:</td><td><asp:Label ID="TitleLabel" runat="server" /></td></tr>
    <tr><td>File:</td><td><asp:Label ID="FilenameLabel" runat="server" /></td></tr>
    <tr><td>Options:</td><td><asp:ListBox ID="lbShowOptions" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="lbShowOptions_Changed">
      <asp:ListItem Value="0" Text="Use my ShowSqueeze settings" /><asp:ListItem Value="1" Text="Choose the settings" /></asp:ListBox></td></tr>
    <tr id="rowSourceVideoFolder" runat="server"><td>Source folder:</td><td><asp:Label ID="SourceVideoFolderLabel" runat="server" /></td></tr>
    <tr id="rowTargetVideoFolder" runat="server"><td>Save to:</td><td><asp:ListBox ID="TargetVideoFolderBox" runat="server" Rows="1" /></td></tr>
    <tr id="rowTargetFileFormat" runat="server"><td>Format:</td><td><asp:Label ID="labelFileFormat" runat="server" />
      <asp:ListBox ID="lbFileFormat" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="lbFileFormat_Changed" />
      <asp:CheckBox ID="checkFormatOverride" runat="server" Text="Override" AutoPostBack="true" OnCheckedChanged="checkFormatOverride_Changed" /></td></tr>
    <tr><td>Select quality automatically:</td><td><asp:ListBox ID="lbIntelligentQuality" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="lbIntelligentQuality_Changed">
      <asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox></td></tr>
    <tr id="WMVQualityRow" runat="server"><td>Quality:</td><td><asp:Label ID="WMVQualityLabel" runat="server" />
      <asp:ListBox ID="WMVQualityBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="WMVQualityBox_Changed" />
      <asp:CheckBox ID="checkWMVOverride" runat="server" Text="Override" AutoPostBack="true" OnCheckedChanged="checkWMVOverride_Changed" /></td></tr>
    <tr id="DIVXQualityRow" runat="server"><td>Quality:</td><td><asp:Label ID="DIVXQualityLabel" runat="server" />
      <asp:ListBox ID="DIVXQualityBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="DIVXQualityBox_Changed" />
      <asp:CheckBox ID="checkDIVXOverride" runat="server" Text="Override" AutoPostBack="true" OnCheckedChanged="checkDIVXOverride_Changed" /></td></tr>
    <tr id="rowQualityContext" runat="server"><td></td><td><asp:Label ID="labelQualityContext" runat="server" /></td></tr>
    <tr id="rowSchedule" runat="server"><td>When:</td><td><asp:ListBox ID="NowLaterBox" runat="server" Rows="1">
      <asp:ListItem Value="0" Text="Later" /><asp:ListItem Value="1" Text="Now" /></asp:ListBox></td></tr>
    <tr id="rowDeleteSource" runat="server"><td>Delete source:</td><td><asp:ListBox ID="lbDeleteSource" runat="server" Rows="1">
      <asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Squeeze" OnClick="SubmitButton_Click" />
</form>
</body>
</html>
