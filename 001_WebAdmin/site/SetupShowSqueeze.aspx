<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupShowSqueeze" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table id="SettingsTable" runat="server">
    <tr><td>Automatic ShowSqueeze:</td><td><asp:ListBox ID="lbAutomaticShowSqueeze" runat="server" Rows="1">
      <asp:ListItem Value="0" Text="Disabled" /><asp:ListItem Value="1" Text="Enabled" /></asp:ListBox></td></tr>
    <tr><td>Save to:</td><td><asp:ListBox ID="TargetVideoFolderBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Format:</td><td><asp:ListBox ID="RecompressionFormatBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="RecompressionFormatBox_Changed" /></td></tr>
    <tr><td>Select quality automatically:</td><td><asp:ListBox ID="AutoQualityBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="AutoQualityBox_Changed">
      <asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox></td></tr>
    <tr id="RecompressionQualityRow" runat="server"><td>Quality:</td><td>
      <asp:ListBox ID="WMVTranscodeQualityBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="WMVTranscodeQualityBox_Changed" />
      <asp:ListBox ID="DivXTranscodeQualityBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="DivXTranscodeQualityBox_Changed" />
      <asp:Label ID="QualityLabel" runat="server" /></td></tr>
    <tr><td>Delete source:</td><td><asp:ListBox ID="lbDeleteSource" runat="server" Rows="1">
      <asp:ListItem Value="0" Text="No" /><asp:ListItem Value="1" Text="Yes" /></asp:ListBox></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
</form>
</body>
</html>
