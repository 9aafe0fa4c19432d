using System.Web.UI;
using EPiServer.SpecializedProperties;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    /// <summary>
    /// Holds one link of a LinkList for its template; header and footer containers hold none.
    /// </summary>
    public class LinkTemplateContainer : Control, INamingContainer
    {
        private readonly LinkItem _linkItem;

        public LinkTemplateContainer(LinkItem linkItem)
        {
            _linkItem = linkItem;
        }

        public LinkItem LinkItem
        {
            get { return _linkItem; }
        }
    }
}
