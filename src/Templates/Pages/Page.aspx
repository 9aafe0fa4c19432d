<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Templates.Pages.Page" %>
<%@ Register TagPrefix="Units" TagName="AdditionalLinks" Src="~/Templates/Units/AdditionalLinks.ascx" %>
<%@ Register TagPrefix="Units" TagName="AdditionalContacts" Src="~/Templates/Units/AdditionalContacts.ascx" %>
<%@ Register TagPrefix="Units" TagName="Comment" Src="~/Templates/Units/Comment.ascx" %>
<%@ Register TagPrefix="Units" TagName="SiteInfo" Src="~/Templates/Units/SiteInfo.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="PageName" />
  <EPiServer:Property runat="server" PropertyName="MainIntro" CssClass="introduction" />
  <EPiServer:Property runat="server" PropertyName="MainBody" />
  <Units:Comment runat="server" />
  <Units:SiteInfo runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ComplementaryContent" runat="server">
  <Units:AdditionalLinks runat="server" />
  <Units:AdditionalContacts runat="server" />
</asp:Content>
