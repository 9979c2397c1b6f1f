<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupChannels" %>
<html>
<head><title>Beyond TV Web Admin - Channels</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Channel Lineups</h3>
  <asp:ListBox ID="ChannelLineupBox" runat="server" AutoPostBack="true" Rows="4" />
  <p>Lineup name: <asp:TextBox ID="TextBoxName" runat="server" />
    <asp:RequiredFieldValidator ID="FriendlyNameValidator" runat="server" ControlToValidate="TextBoxName" EnableClientScript="false" ErrorMessage="Please enter a name for the lineup." /></p>
  <p><asp:Literal ID="MainTextLiteral" runat="server" /></p>
  <input type="hidden" id="CurrentSelectedIndexHidden" runat="server" />
  <p>
    <asp:Button ID="SaveAndExit" runat="server" Text="Save &amp; Exit" OnCommand="SaveAndExit_Command" />
    <asp:Button ID="SaveAsNew" runat="server" Text="Save As New Lineup" OnCommand="SaveAsNew_Command" />
    <asp:Button ID="CreateNew" runat="server" Text="Create New Lineup" OnCommand="CreateNew_Command" />
    <asp:Button ID="Reset" runat="server" Text="Reset" OnClientClick="this.form.reset(); return false;" />
    <asp:Button ID="HideAllButton" runat="server" Text="Hide All" OnCommand="HideAllButton_Command" />
    <asp:Button ID="Delete" runat="server" Text="Delete Lineup" OnCommand="Delete_Command" />
  </p>
  <table id="ChannelTable" runat="server">
    <tr>
      <td>Channels <asp:Literal ID="CurRangeText" runat="server" /></td>
      <td id="ChannelRangeTD2" runat="server">Jump to: <asp:ListBox ID="ChannelRangeBox" runat="server" AutoPostBack="true" Rows="1" /></td>
    </tr>
    <tr><td colspan="2">
      <asp:Button ID="PrevRange" runat="server" Text="&lt; Prev" OnCommand="GoTo_PrevRange" />
      <asp:Button ID="NextRange" runat="server" Text="Next &gt;" OnCommand="GoTo_NextRange" />
    </td></tr>
    <tr><td colspan="2"><table id="ChannelRowsTable" runat="server"></table></td></tr>
    <tr><td colspan="2">
      <asp:Button ID="PrevRange2" runat="server" Text="&lt; Prev" OnCommand="GoTo_PrevRange" />
      <asp:Button ID="NextRange2" runat="server" Text="Next &gt;" OnCommand="GoTo_NextRange" />
      <asp:Button ID="AddChannels" runat="server" Text="Add Channels" OnCommand="AddRange_Command" />
      <asp:Button ID="DeleteSelected" runat="server" Text="Delete Selected" OnCommand="DeleteSelected_Command" />
    </td></tr>
  </table>
</form>
</body>
</html>
