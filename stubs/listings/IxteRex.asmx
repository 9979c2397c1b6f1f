<%@ WebService Language="C#" Class="Listings.IxteRexServices" %>
