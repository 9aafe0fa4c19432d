<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.AdditionalContacts" %>
<%@ Register TagPrefix="Units" TagName="Contact" Src="~/Templates/Units/Contact.ascx" %>
<EPiServer:PageList ID="ContactsList" runat="server">
  <HeaderTemplate><div class="additionalcontacts"><h2><%= Translate("/municipality/units/additionalcontacts/heading") %></h2></HeaderTemplate>
  <ItemTemplate><Units:Contact runat="server" CurrentData="<%# Container.CurrentPage %>" /></ItemTemplate>
  <FooterTemplate></div></FooterTemplate>
</EPiServer:PageList>
