<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/Templates/MasterPages/Default.master" Inherits="EPiServer.Municipality.Templates.Pages.ContactCard" %>
<%@ Register TagPrefix="Units" TagName="Contact" Src="~/Templates/Units/Contact.ascx" %>
<%@ Register TagPrefix="Units" TagName="AdditionalContacts" Src="~/Templates/Units/AdditionalContacts.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
  <Municipality:Hn runat="server" PropertyName="PageName" />
  <Units:Contact runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ComplementaryContent" runat="server">
  <Units:AdditionalContacts runat="server" />
</asp:Content>
