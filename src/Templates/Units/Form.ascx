<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.Form" %>
<div class="form">
  <% if (FormHeading != string.Empty) { %><h2><%= FormHeading %></h2><% } %>
  <asp:PlaceHolder ID="InternalInformationPlaceHolder" runat="server" Visible="false">
    <div class="internal">
      <p><asp:Literal ID="HitsCount" runat="server" /></p>
      <p><asp:Button ID="ExportToXMLButton" runat="server" /> <asp:Button ID="ExportToExcelButton" runat="server" /></p>
    </div>
  </asp:PlaceHolder>
  <asp:Literal ID="FormMessage" runat="server" Visible="false" />
  <asp:PlaceHolder ID="FormPlaceHolder" runat="server">
    <Municipality:CustomValidationSummary ID="FormValidationSummary" runat="server" />
    <XForms:XFormControl ID="FormControl" runat="server" />
  </asp:PlaceHolder>
  <asp:PlaceHolder ID="FormExpiredPlaceHolder" runat="server" Visible="false">
    <div class="systeminfo"><p><%= CurrentPage["FormExpiredMessage"] %></p></div>
  </asp:PlaceHolder>
  <XForms:XFormPostings ID="Statistics" runat="server" />
</div>
