<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.AdditionalLinks" %>
<Municipality:LinkList ID="Links" runat="server" PropertyName="AdditionalLinks">
  <HeaderTemplate><div class="additionallinks"><h2><%= Translate("/municipality/units/additionallinks/heading") %></h2><ul></HeaderTemplate>
  <ItemTemplate><li><a href="<%# Container.LinkItem.Href %>"><%# Container.LinkItem.Text %></a></li></ItemTemplate>
  <FileItemTemplate><li class="file"><a href="<%# Container.LinkItem.Href %>"><%# Container.LinkItem.Text %></a></li></FileItemTemplate>
  <ExternalItemTemplate><li class="external"><a href="<%# Container.LinkItem.Href %>"><%# Container.LinkItem.Text %></a></li></ExternalItemTemplate>
  <EmailItemTemplate><li class="email"><a href="<%# Container.LinkItem.Href %>"><%# Container.LinkItem.Text %></a></li></EmailItemTemplate>
  <PageDataTemplate><li class="page"><a href="<%# Container.LinkItem.Href %>"><%# Container.LinkItem.Text %></a></li></PageDataTemplate>
  <FooterTemplate></ul></div></FooterTemplate>
</Municipality:LinkList>
