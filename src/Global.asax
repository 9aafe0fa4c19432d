<%@ Application Language="C#" Inherits="EPiServer.Global" %>
<script runat="server">
    protected void Application_Start(object sender, EventArgs e)
    {
        // XHTML properties are shown through the site's own control, which marks up editorial lists.
        EPiServer.Core.PropertyControlClassFactory.Instance.RegisterClass(
            typeof(EPiServer.SpecializedProperties.PropertyXhtmlString),
            typeof(EPiServer.Municipality.Web.UI.PropertyControls.PropertyLongStringExControl));
    }
</script>
