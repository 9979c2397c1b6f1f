<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupPlayer" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table>
    <tr><td>Preferred decoder:</td><td><asp:ListBox ID="PrefDecoderBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Deinterlace mode:</td><td><asp:ListBox ID="DeinterlaceModeBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Video renderer:</td><td><asp:ListBox ID="lbRenderer" runat="server" Rows="1">
      <asp:ListItem Value="1">VMR9</asp:ListItem><asp:ListItem Value="0">Overlay</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Channel change latency (seconds):</td><td><asp:ListBox ID="ChannelLatencyBox" runat="server" Rows="1">
      <asp:ListItem>0.00</asp:ListItem><asp:ListItem>0.50</asp:ListItem><asp:ListItem>1.00</asp:ListItem><asp:ListItem>1.50</asp:ListItem><asp:ListItem>2.00</asp:ListItem><asp:ListItem>3.00</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Skip forward (seconds):</td><td><asp:TextBox ID="SkipForwardText" runat="server" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SkipForwardText" ErrorMessage="Enter a number of seconds." />
      <asp:RegularExpressionValidator ID="SkipForwardRegExValidator" runat="server" ControlToValidate="SkipForwardText" ValidationExpression="\d+" ErrorMessage="Skip forward must be a whole number of seconds." /></td></tr>
    <tr><td>Skip back (seconds):</td><td><asp:TextBox ID="SkipBackwardText" runat="server" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="SkipBackwardText" ErrorMessage="Enter a number of seconds." />
      <asp:RegularExpressionValidator ID="SkipBackwardRegExValidator" runat="server" ControlToValidate="SkipBackwardText" ValidationExpression="\d+" ErrorMessage="Skip back must be a whole number of seconds." /></td></tr>
    <tr><td>Seek tweak (seconds):</td><td><asp:ListBox ID="SeekTweakBox" runat="server" Rows="1">
      <asp:ListItem>0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem></asp:ListBox></td></tr>
  </table>
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" CausesValidation="false" />
</form>
</body>
</html>
