<%@ Control Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.RolloverImageButton" %>
<img id="<%= imageID %>" src="<%= imageSrc %>" border="0" onmouseover="this.src='<%= mouseOverSrc %>'" onmouseout="this.src='<%= mouseOutSrc %>'" onmousedown="this.src='<%= mouseDownSrc %>'" />
