<%@ Page Language="C#" AutoEventWireup="true" Inherits="EPiServer.TemplatePage" %>
<%-- Example of the IndexList and InputPageType controls: open it with ?id= of a page whose children make the index. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Index.DataSource = EPiServer.DataFactory.Instance.GetChildren(CurrentPageLink);
        Index.DataBind();
        PlainIndex.DataSource = Index.DataSource;
        PlainIndex.DataBind();
    }

    protected void Show_Click(object sender, EventArgs e)
    {
        Chosen.Text = Translate("/municipality/examples/chosen") + ": " + PageTypes.PageTypeId;
    }
</script>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Strict//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title><%= CurrentPage.PageName %></title></head>
<body>
<form id="ExampleForm" runat="server">
  <Municipality:IndexList ID="Index" runat="server" EnableViewState="false">
    <PrefixTemplate><h2><%# Container.CurrentPage.PageName.Substring(0, 1).ToUpper() %></h2><ul></PrefixTemplate>
    <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></li></ItemTemplate>
    <ExternalLinkItemTemplate><li class="external"><a href="<%# Container.CurrentPage.LinkURL %>"><%# Container.CurrentPage.PageName %></a></li></ExternalLinkItemTemplate>
    <LastInGroupItemTemplate></ul></LastInGroupItemTemplate>
  </Municipality:IndexList>
  <Municipality:IndexList ID="PlainIndex" runat="server" EnableViewState="false">
    <HeaderTemplate><ul class="plain"></HeaderTemplate>
    <ItemTemplate><li><%# Container.CurrentPage.PageName %></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </Municipality:IndexList>
  <p>
    <label><%= Translate("/municipality/examples/choosepagetype") %></label>
    <Municipality:InputPageType ID="PageTypes" runat="server" />
    <asp:Button ID="Show" runat="server" OnClick="Show_Click" Text="OK" />
  </p>
  <p class="chosen"><asp:Literal ID="Chosen" runat="server" /></p>
</form>
</body>
</html>
