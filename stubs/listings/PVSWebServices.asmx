<%@ WebService Language="C#" Class="Listings.PVSWebServices" %>
