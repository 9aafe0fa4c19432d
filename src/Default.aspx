<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Default" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="Heading" />
  <div class="teasers">
    <EPiServer:Property runat="server" PropertyName="FirstTeaser" DisplayMissingMessage="false" />
    <EPiServer:Property runat="server" PropertyName="SecondTeaser" DisplayMissingMessage="false" />
  </div>
  <EPiServer:PageList ID="NewsList" runat="server" PageLinkProperty="NewsArchive">
    <HeaderTemplate><ul class="news"></HeaderTemplate>
    <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </EPiServer:PageList>
  <p class="archive"><%= Translate("/municipality/templates/newslist/archive") %> <EPiServer:Property ID="ArchiveLink" runat="server" PropertyName="NewsArchive" /></p>
</asp:Content>
