<%@ Control Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.WebAdminHeader" %>
<title>Beyond TV Web Admin</title>
