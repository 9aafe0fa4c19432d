<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Templates.Pages.FormPage" %>
<%@ Register TagPrefix="Units" TagName="Form" Src="~/Templates/Units/Form.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="PageName" />
  <EPiServer:Property runat="server" PropertyName="MainIntro" CssClass="introduction" />
  <Units:Form runat="server" />
</asp:Content>
