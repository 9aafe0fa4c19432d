using EPiServer.Core;
using EPiServer.SpecializedProperties;
using EPiServer.Web;

namespace EPiServer.Municipality.Extensions
{
    public static class LinkItemCollectionExtensions
    {
        /// <summary>
        /// The pages that the links point to, of the given page type only; links to anything else
        /// are left out.
        /// </summary>
        public static PageDataCollection ToPageDataCollection(this LinkItemCollection links, int pageTypeId)
        {
            PageDataCollection pages = new PageDataCollection();
            foreach (LinkItem link in links)
            {
                string mappedUrl;
                if (!PermanentLinkMapStore.TryToMapped(link.Href, out mappedUrl))
                    continue;

                PageReference pageLink = PageReference.ParseUrl(mappedUrl);
                if (PageReference.IsNullOrEmpty(pageLink))
                    continue;

                PageData page = DataFactory.Instance.GetPage(pageLink);
                if (page.PageTypeID == pageTypeId)
                    pages.Add(page);
            }
            return pages;
        }
    }
}
