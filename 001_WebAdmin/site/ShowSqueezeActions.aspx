<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.ShowSqueezeActions" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table id="JobTable" runat="server">
    <tr><td>Title:</td><td><asp:Label ID="TitleLabel" runat="server" /></td></tr>
    <tr><td>Path:</td><td><asp:Label ID="PathLabel" runat="server" /></td></tr>
    <tr><td>Status:</td><td><asp:Label ID="StatusLabel" runat="server" /></td></tr>
    <tr><td></td><td id="DetailsCell" runat="server"></td></tr>
    <tr><td colspan="2">
      <asp:Button ID="StartButton" runat="server" Text="Start" OnClick="StartButton_Click" />
      <asp:Button ID="StopButton" runat="server" Text="Stop" OnClick="StopButton_Click" />
      <asp:Button ID="WaitButton" runat="server" Text="Wait" OnClick="WaitButton_Click" />
      <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
      <asp:Button ID="DeleteButton" runat="server" Text="Delete" OnClick="DeleteButton_Click" />
    </td></tr>
  </table>
  <table id="BlankTable" runat="server" visible="false"><tr><td></td></tr></table>
  <asp:Button ID="BackButton" runat="server" Text="Back" OnClick="BackButton_Click" />
</form>
</body>
</html>
