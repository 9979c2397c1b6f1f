<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.TunerLicense" %>
<html>
<head><title>Beyond TV Web Admin - Tuner Licenses</title></head>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <h3>Tuner Licenses</h3>
  <table id="LicenseTable" runat="server"></table>
  <p>Add a tuner license: <asp:TextBox ID="LicenseBox" runat="server" />
    <asp:Button ID="Save" runat="server" Text="Save" OnCommand="Save_Command" /></p>
  <p><asp:Literal ID="ErrorLiteral" runat="server" Text="The tuner license you entered is not valid." /></p>
</form>
</body>
</html>
