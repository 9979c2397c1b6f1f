<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.SetupTimeShifting" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <asp:Panel ID="TimeshiftDisabledPanel" runat="server" Visible="false">Time shifting (pausing Live TV) is not available in this version of Beyond TV.</asp:Panel>
  <asp:Panel ID="TimeshiftPanel" runat="server" Visible="false">
    <table>
      <tr><td>Buffer location:</td><td><asp:TextBox ID="TimeshiftBufferLocationText" runat="server" />
        <asp:CheckBox ID="CreateDirectoryCBox" runat="server" Text="Create the folder if it does not exist" />
        <asp:CustomValidator ID="TimeshiftBufferLocationTextValidator" runat="server" ControlToValidate="TimeshiftBufferLocationText" OnServerValidate="TimeshiftBufferLocationText_Validate" /></td></tr>
      <tr><td>Buffer size (MB):</td><td><asp:TextBox ID="TimeshiftBufferSizeText" runat="server" AutoPostBack="true" />
        <asp:CustomValidator ID="TimeshiftBufferSizeTextValidator" runat="server" ControlToValidate="TimeshiftBufferSizeText" OnServerValidate="TimeshiftBufferSizeText_Validate" ErrorMessage="The size must be between 64 and 32768 MB." />
        <asp:Label ID="TimeshiftSettingsLabel" runat="server" /></td></tr>
    </table>
    <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
    <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" CausesValidation="false" />
  </asp:Panel>
</form>
</body>
</html>
