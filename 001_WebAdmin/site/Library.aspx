<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.Library" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <input type="hidden" id="Hidden_Value" runat="server" />
  <input type="hidden" id="Hidden_List_Count" runat="server" />
  <input type="hidden" id="Hidden_Series_Count" runat="server" />
  <input type="hidden" id="Hidden_BySeries_Count" runat="server" />
  <input type="hidden" id="Hidden_Folder_Count" runat="server" />
  <input type="hidden" id="Hidden_ByFolder_Count" runat="server" />
  <asp:LinkButton ID="LinkButtonAllShows" runat="server" Text="Shows by date" />
  <asp:LinkButton ID="LinkButtonBySeries" runat="server" Text="Series" />
  <asp:LinkButton ID="LinkButtonByFolder" runat="server" Text="Folders" />
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table id="ItemTable" runat="server"></table>
  <asp:LinkButton ID="LinkButtonDeleteShows" runat="server" Text="Delete" />
  <asp:LinkButton ID="LinkButtonFixShows" runat="server" Text="Keep" />
  <asp:LinkButton ID="LinkButtonUnfixShows" runat="server" Text="Don't keep" />
</form>
</body>
</html>
