<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.AdvancedSettings" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <ul>
    <li><a id="TimeshiftingImageAnchor" runat="server" href="/SetupTimeShifting.aspx"><img id="TimeshiftingImage" runat="server" src="images/configure/time_shifting.gif" /></a>
      <a id="TimeshiftingTextAnchor" runat="server" href="/SetupTimeShifting.aspx"><asp:Label ID="TimeshiftingTitle" runat="server" Text="Time Shifting" /></a>
      <asp:Label ID="TimeshiftingText" runat="server" Text="Pause and rewind live TV." /></li>
    <li><a id="StreamingServerImageAnchor" runat="server" href="/SetupStreamingServer.aspx"><img id="StreamingServerImage" runat="server" src="images/configure/streaming.gif" /></a>
      <a id="StreamingServerTextAnchor" runat="server" href="/SetupStreamingServer.aspx"><asp:Label ID="StreamingServerTitle" runat="server" Text="Streaming Server" /></a>
      <asp:Label ID="StreamingServerText" runat="server" Text="Watch recordings on other computers." /></li>
  </ul>
</form>
</body>
</html>
