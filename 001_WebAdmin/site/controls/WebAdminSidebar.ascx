<%@ Control Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.WebAdminSidebar" %>
<%@ Register TagPrefix="btv" TagName="Rollover" Src="RolloverImageButton.ascx" %>
<div id="sidebar">
  <img src="<%= _licensemodeImageSrc %>" /> <img src="<%= _pagetitleImageSrc %>" />
  <p><b><%= _computerName %></b></p>
  <p id="status"><%= _messageText %> <%= _currentStatus %> <%= _channel %> <%= _date %> <%= _time %></p>
  <ul>
    <li><a href="/Default.aspx">Home</a></li>
    <li><a href="/Library.aspx">Library</a></li>
    <li><a href="/SetupRecordings.aspx">Recordings</a></li>
    <li><a href="<%= _recNowURL %>">Record Now</a></li>
    <li><a href="<%= _tvURL %>">Live TV</a></li>
    <li><a id="ProgramGuideButtonAnchor" runat="server"><btv:Rollover ID="ProgramGuideImage" runat="server" Src="images/xpimages/lft_icon_guide.gif" /></a>
        <a id="ProgramGuideAnchor" runat="server"><asp:Label ID="ProgramGuideLinkLabel" runat="server" Text="Program Guide" /></a></li>
    <li><a id="ShowSqueezeButtonAnchor" runat="server"><btv:Rollover ID="ShowSqueezeImage" runat="server" Src="images/xpimages/lft_icon_transfer.gif" /></a>
        <a id="ShowSqueezeTextAnchor" runat="server"><asp:Label ID="ShowSqueezeLinkLabel" runat="server" Text="ShowSqueeze" /></a></li>
    <li><a href="/Settings.aspx">Settings</a></li>
    <li><a href="<%= _logURL %>">Log</a></li>
    <li><a href="<%= _appManagementURL %>">App Management</a></li>
    <li><a href="<%= _aboutURL %>">About</a></li>
    <li><a id="UpgradeURLAnchor" runat="server">Upgrade</a> <a id="UpgradeURLTextAnchor" runat="server">Upgrade Beyond TV</a></li>
    <li><a id="RegisterKeyAnchor" runat="server">Register</a> <a id="RegisterKeyTextAnchor" runat="server">Register a product key</a></li>
    <li><a id="LogoutAnchor" runat="server" onserverclick="UserLogout">Logout</a></li>
  </ul>
</div>
<div id="content">
