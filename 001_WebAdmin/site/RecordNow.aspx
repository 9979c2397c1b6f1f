<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.RecordNow" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table id="TitleTable" runat="server"><tr><td><asp:Label ID="TitleHeaderLabel" runat="server" Text="Record now" /></td></tr></table>
  <table id="NewRecTable" runat="server">
    <tr><td>Title</td><td><asp:TextBox ID="TitleBox" runat="server" /></td></tr>
    <tr><td>Source</td><td><asp:ListBox ID="SourceBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="SourceBox_Changed" /></td></tr>
    <tr><td>Channel</td><td><asp:ListBox ID="ChannelBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Length</td><td><asp:ListBox ID="LengthHourBox" runat="server" Rows="1"><asp:ListItem>0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem></asp:ListBox> h
      <asp:ListBox ID="LengthMinuteBox" runat="server" Rows="1"><asp:ListItem>0</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>45</asp:ListItem></asp:ListBox> min</td></tr>
  </table>
  <asp:Panel ID="WarningPanel" runat="server"><asp:Label ID="WarningLabel" runat="server" Text="This recording may conflict with other recordings." /></asp:Panel>
  <asp:Button ID="Submit" runat="server" Text="Record" OnClick="Submit_Click" />
  <asp:Button ID="SubmitAnyway" runat="server" Text="Record anyway" OnClick="SubmitAnyway_Click" />
</form>
</body>
</html>
