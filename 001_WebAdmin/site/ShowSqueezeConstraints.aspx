<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.ShowSqueezeConstraints" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  Time constraints:
  <asp:ListBox ID="EnableConstraintsBox" runat="server" Rows="1" AutoPostBack="true" OnSelectedIndexChanged="EnableConstraintsBox_Changed">
    <asp:ListItem Value="0" Text="Disabled" /><asp:ListItem Value="1" Text="Enabled" />
  </asp:ListBox><br />
  Start: <asp:ListBox ID="StartTimeBox" runat="server" Rows="1">
    <asp:ListItem Value="0" Text="12:00 AM" />
    <asp:ListItem Value="60" Text="1:00 AM" />
    <asp:ListItem Value="120" Text="2:00 AM" />
    <asp:ListItem Value="180" Text="3:00 AM" />
    <asp:ListItem Value="240" Text="4:00 AM" />
    <asp:ListItem Value="300" Text="5:00 AM" />
    <asp:ListItem Value="360" Text="6:00 AM" />
    <asp:ListItem Value="420" Text="7:00 AM" />
    <asp:ListItem Value="480" Text="8:00 AM" />
    <asp:ListItem Value="540" Text="9:00 AM" />
    <asp:ListItem Value="600" Text="10:00 AM" />
    <asp:ListItem Value="660" Text="11:00 AM" />
    <asp:ListItem Value="720" Text="12:00 PM" />
    <asp:ListItem Value="780" Text="1:00 PM" />
    <asp:ListItem Value="840" Text="2:00 PM" />
    <asp:ListItem Value="900" Text="3:00 PM" />
    <asp:ListItem Value="960" Text="4:00 PM" />
    <asp:ListItem Value="1020" Text="5:00 PM" />
    <asp:ListItem Value="1080" Text="6:00 PM" />
    <asp:ListItem Value="1140" Text="7:00 PM" />
    <asp:ListItem Value="1200" Text="8:00 PM" />
    <asp:ListItem Value="1260" Text="9:00 PM" />
    <asp:ListItem Value="1320" Text="10:00 PM" />
    <asp:ListItem Value="1380" Text="11:00 PM" />
  </asp:ListBox><br />
  End: <asp:ListBox ID="EndTimeBox" runat="server" Rows="1">
    <asp:ListItem Value="0" Text="12:00 AM" />
    <asp:ListItem Value="60" Text="1:00 AM" />
    <asp:ListItem Value="120" Text="2:00 AM" />
    <asp:ListItem Value="180" Text="3:00 AM" />
    <asp:ListItem Value="240" Text="4:00 AM" />
    <asp:ListItem Value="300" Text="5:00 AM" />
    <asp:ListItem Value="360" Text="6:00 AM" />
    <asp:ListItem Value="420" Text="7:00 AM" />
    <asp:ListItem Value="480" Text="8:00 AM" />
    <asp:ListItem Value="540" Text="9:00 AM" />
    <asp:ListItem Value="600" Text="10:00 AM" />
    <asp:ListItem Value="660" Text="11:00 AM" />
    <asp:ListItem Value="720" Text="12:00 PM" />
    <asp:ListItem Value="780" Text="1:00 PM" />
    <asp:ListItem Value="840" Text="2:00 PM" />
    <asp:ListItem Value="900" Text="3:00 PM" />
    <asp:ListItem Value="960" Text="4:00 PM" />
    <asp:ListItem Value="1020" Text="5:00 PM" />
    <asp:ListItem Value="1080" Text="6:00 PM" />
    <asp:ListItem Value="1140" Text="7:00 PM" />
    <asp:ListItem Value="1200" Text="8:00 PM" />
    <asp:ListItem Value="1260" Text="9:00 PM" />
    <asp:ListItem Value="1320" Text="10:00 PM" />
    <asp:ListItem Value="1380" Text="11:00 PM" />
  </asp:ListBox><br />
  <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
  <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
</form>
</body>
</html>
