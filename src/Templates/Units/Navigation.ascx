<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.Navigation" %>
<Municipality:CustomPageTree ID="NavControl" runat="server" NumberOfLevels="2">
  <HeaderTemplate><div id="navigation"></HeaderTemplate>
  <IndentTemplate><ul></IndentTemplate>
  <ItemHeaderTemplate><li></ItemHeaderTemplate>
  <TopTemplate><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></TopTemplate>
  <SelectedTopTemplate><strong class="selected"><%# Container.CurrentPage.PageName %></strong></SelectedTopTemplate>
  <ItemTemplate><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></ItemTemplate>
  <ExpandableItemTemplate><a class="expandable" href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></ExpandableItemTemplate>
  <ExpandedItemTemplate><a class="expanded" href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></ExpandedItemTemplate>
  <SelectedItemTemplate><strong class="selected"><%# Container.CurrentPage.PageName %></strong></SelectedItemTemplate>
  <ItemFooterTemplate></li></ItemFooterTemplate>
  <UnindentTemplate></ul></UnindentTemplate>
  <FooterTemplate></div></FooterTemplate>
</Municipality:CustomPageTree>
