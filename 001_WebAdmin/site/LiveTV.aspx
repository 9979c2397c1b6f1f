<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.LiveTV" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <object id="Player" data="<%= _url %>" width="640" height="480"><a href="<%= _url %>">Watch</a></object>
  <asp:ListBox ID="ChannelList" runat="server" Rows="1" />
  <asp:TextBox ID="SessionGuidBox" runat="server" style="display:none" />
  <script type="text/javascript">
    function call(mode, args) {
      var r = new XMLHttpRequest();
      r.open("GET", "/LiveTV.aspx?mode=" + mode + "&SessionGuid=" + document.getElementById("SessionGuidBox").value + args, true);
      r.send();
    }
    function changeChannel() { call("SetChannel", "&channel=" + document.getElementById("ChannelList").value); }
    setInterval(function () { call("KeepAlive", ""); }, 30000);
  </script>
</form>
</body>
</html>
