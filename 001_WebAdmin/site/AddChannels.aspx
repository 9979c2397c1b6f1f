<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.AddChannels" %>
<html>
<head><title>Beyond TV Web Admin - Add Channels</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Add channels to <asp:Label ID="NameLabel" runat="server" Visible="false" /></h3>
  <asp:Panel ID="EditRangePanel" runat="server">
    <table>
      <tr><td id="ChannelRangeHeader" runat="server">Channel range</td>
        <td id="ChannelRangeEntry" runat="server">
          <asp:TextBox ID="ChannelMin" runat="server" /> to <asp:TextBox ID="ChannelMax" runat="server" />
          <asp:RequiredFieldValidator ID="MinRequiredFieldValidator" runat="server" ControlToValidate="ChannelMin" EnableClientScript="false" ErrorMessage="Enter the first channel." />
          <asp:RegularExpressionValidator ID="MinExpressionValidator" runat="server" ControlToValidate="ChannelMin" ValidationExpression="\d+" EnableClientScript="false" ErrorMessage="The first channel must be a number." />
          <asp:RequiredFieldValidator ID="MaxRequiredFieldValidator" runat="server" ControlToValidate="ChannelMax" EnableClientScript="false" ErrorMessage="Enter the last channel." />
          <asp:RegularExpressionValidator ID="MaxRegularExpressionValidator" runat="server" ControlToValidate="ChannelMax" ValidationExpression="\d+" EnableClientScript="false" ErrorMessage="The last channel must be a number." />
        </td></tr>
    </table>
    <asp:Button ID="AddRange" runat="server" Text="Add Channels" OnCommand="AddRange_Command" />
  </asp:Panel>
</form>
</body>
</html>
