<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Templates.Pages.NewsList" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="PageName" />
  <Municipality:PagedList ID="NewsPagePagedList" runat="server" PageLinkProperty="PageLink" AllowPaging="true">
    <HeaderTemplate><ul class="newslist"></HeaderTemplate>
    <ItemTemplate><li><%# GetTeaserImage(Container.CurrentPage) %><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a><EPiServer:Property runat="server" PropertyName="MainIntro" DisplayMissingMessage="false" /></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </Municipality:PagedList>
</asp:Content>
