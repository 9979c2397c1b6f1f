<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupRecordingPreferences" %>
<%@ Register TagPrefix="btv" Namespace="RalnoVia.BeyondTV.WebAdmin.Hosting" Assembly="WebAdmin" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  Default video folder: <asp:ListBox ID="VideoFoldersBox" runat="server" Rows="1" /><br>
  Recording file format: <asp:ListBox ID="RecordingFileFormatBox" runat="server" Rows="1" AutoPostBack="true"><asp:ListItem>MPEG-2</asp:ListItem><asp:ListItem>Windows Media</asp:ListItem></asp:ListBox><br>
  Default quality: <asp:ListBox ID="DefaultQualityBox" runat="server" Rows="1" AutoPostBack="true" /> <asp:Label ID="QualityInfoLabel" runat="server" /><br>
  Pad recordings: <btv:LockedListBox ID="PadRecordingsBox" runat="server" Rows="1"><asp:ListItem Value="0">No</asp:ListItem><asp:ListItem Value="1">Yes</asp:ListItem></btv:LockedListBox>
  <asp:Panel ID="PaddingPanel" runat="server" Visible="false"><a id="PaddingUpgradeAnchor" runat="server">Upgrade Beyond TV to pad recordings.</a></asp:Panel><br>
  SmartSkip: <btv:LockedListBox ID="SmartSkipBox" runat="server" Rows="1"><asp:ListItem Value="0">Disabled</asp:ListItem><asp:ListItem Value="1">Generate Immediately</asp:ListItem><asp:ListItem Value="2">Generate During Off Peak Times</asp:ListItem></btv:LockedListBox>
  <asp:Panel ID="SmartSkipPanel" runat="server" Visible="false"><a id="SmartSkipUpgradeAnchor" runat="server">Upgrade Beyond TV to enable SmartSkip.</a></asp:Panel><br>
  Encoder: <asp:ListBox ID="Codec" runat="server" Rows="1"><asp:ListItem Value="0">Standard</asp:ListItem><asp:ListItem Value="1">Alternate</asp:ListItem></asp:ListBox><br>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
</form>
</body>
</html>
