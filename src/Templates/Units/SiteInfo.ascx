<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.SiteInfo" %>
<div class="siteinfo">
  <p><a href="<%= EPiServer.UriSupport.AddQueryString(CurrentPage.LinkURL, "mode", "comment") %>"><%= Translate("/municipality/units/siteinfo/text") %></a></p>
</div>
