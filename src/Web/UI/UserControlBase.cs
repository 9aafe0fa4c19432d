namespace EPiServer.Municipality.Web.UI
{
    /// <summary>
    /// Base class for the site's user controls.
    /// </summary>
    public class UserControlBase : EPiServer.UserControlBase
    {
    }
}
