<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Templates.Pages.DocumentList" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="PageName" />
  <Municipality:FileSystemList ID="FileList" runat="server">
    <HeaderTemplate><ul class="documentlist"></HeaderTemplate>
    <ItemTemplate><li><a href="<%# Eval("VirtualPath") %>"><%# Eval("Name") %></a> <%# WrapContent(ConvertFileSize((long)Eval("Length")), "span") %></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </Municipality:FileSystemList>
</asp:Content>
