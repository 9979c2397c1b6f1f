<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupRecordings" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:LinkButton ID="LinkButtonRecordingManager" runat="server" Text="Recording Manager" />
  <asp:LinkButton ID="LinkButtonUpcomingRecordings" runat="server" Text="Upcoming Recordings" />
  <table id="ItemTable" runat="server"></table>
  <asp:Table ID="Table1" runat="server" />
  <asp:Button ID="CreateButton" runat="server" Text="Create" OnClick="CreateButton_Click" />
  <asp:Button ID="StopRecordings" runat="server" Text="Stop recordings" OnClick="StopRecordings_Click" />
</form>
</body>
</html>
