<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.Settings" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <ul>
    <li><a href="/SetupSecurity.aspx">Security</a></li>
    <li><a href="/SetupWebServer.aspx">Web Server</a></li>
    <li><a href="/SetupRecordingPreferences.aspx">Recording Preferences</a></li>
    <li><a href="/SetupVideoFolders.aspx">Video Folders</a></li>
    <li><a href="/SetupExpiration.aspx">Expiration</a></li>
    <li><a href="/SetupChannels.aspx">Channels</a></li>
    <li><a href="/SetupVideoSources.aspx">Video Sources</a></li>
    <li><a href="/SetupQualities.aspx">Qualities</a></li>
    <li><a href="/SetupInterface.aspx">Interface</a></li>
    <li><a href="/SetupPlayer.aspx">Player</a></li>
    <li><a href="/SetupMisc.aspx">Miscellaneous</a></li>
    <li><a href="/AdvancedSettings.aspx">Advanced Settings</a></li>
    <li><a id="ShowSqueezeImageAnchor" runat="server" href="/SetupShowSqueeze.aspx"><img id="ShowSqueezeImage" runat="server" src="images/configure/recompression.gif" /></a>
      <a id="ShowSqueezeTextAnchor" runat="server" href="/SetupShowSqueeze.aspx"><asp:Label ID="ShowSqueezeTitle" runat="server" Text="ShowSqueeze" /></a>
      <asp:Label ID="ShowSqueezeText" runat="server" Text="Default settings for converting recordings." /></li>
    <li><a id="SetupDalmeRenImageAnchor" runat="server" href="/SetupDalmeRen.aspx"><img id="SetupDalmeRenImage" runat="server" src="images/configure/net_settings.gif" /></a>
      <a id="SetupDalmeRenTextAnchor" runat="server" href="/SetupDalmeRen.aspx"><asp:Label ID="SetupDalmeRenTitle" runat="server" Text="Ralnovia.Net" /></a>
      <asp:Label ID="SetupDalmeRenText" runat="server" Text="Guide download settings." /></li>
  </ul>
</form>
</body>
</html>
