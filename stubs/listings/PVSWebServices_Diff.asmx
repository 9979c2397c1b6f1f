<%@ WebService Language="C#" Class="Listings.PVSWebServices_Diff" %>
