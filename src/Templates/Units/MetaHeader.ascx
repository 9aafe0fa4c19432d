<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.MetaHeader" %>
<meta name="DC.Title" content="<%= Server.HtmlEncode(MetaTitle) %>" />
<meta name="DC.Creator" content="<%= Server.HtmlEncode(MetaCreator) %>" />
<meta name="DC.Publisher" content="<%= Server.HtmlEncode(MetaPublisher) %>" />
