<%@ WebService Language="C#" Class="Listings.UserInfo" %>
