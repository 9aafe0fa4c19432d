<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.Contact" %>
<div class="contact">
  <p><strong><%= Name %></strong><%= Title %><%= Department %><%= PhoneGeneral %><%= PhoneDirect %><%= PhoneMobile %><%= Telefax %><%= Address %></p>
  <%= Information %>
  <%= Link %>
</div>
