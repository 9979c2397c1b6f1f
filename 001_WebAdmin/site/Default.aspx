<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin._Default" %>
<%@ Register TagPrefix="btv" TagName="Rollover" Src="controls/RolloverImageButton.ascx" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <a id="ShowSqueezeButtonAnchor" runat="server" href="/ShowSqueeze.aspx"><btv:Rollover ID="ShowSqueezeLarge" runat="server" Src="images/xpimages/icon_transfer.jpg" /></a>
  <a id="ShowSqueezeTextAnchor" runat="server" href="/ShowSqueeze.aspx"><asp:Label ID="ShowSqueezeURLLabel" runat="server" Text="ShowSqueeze" /></a>
  <asp:Label ID="ShowSqueezeText" runat="server" Text="Convert recordings to smaller files." />
</form>
</body>
</html>
