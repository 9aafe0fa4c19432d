/*
 * Renders a list of links through templates, picking a template for each link by whether it is a
 * file, an external URL, an email address, a page, or anything else. Links come from the current
 * page's link-collection property named by PropertyName, or from LinkItems when that property is
 * missing or empty. CreateChildControls adds an optional header container, one container per link,
 * and an optional footer container. OnDataBinding builds these children first so that binding
 * reaches them. The control writes no outer tag of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.SpecializedProperties;
using EPiServer.Web.WebControls;
using EPiServer.Web;
using System.Text.RegularExpressions;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    [ToolboxData("<{0}:LinkList runat=server></{0}:LinkList>")]
    public class LinkList : WebControl, INamingContainer
    {
        private ITemplate _headerTemplate;
        private ITemplate _itemTemplate;
        private ITemplate _externalItemTemplate;
        private ITemplate _fileItemTemplate;
        private ITemplate _emailItemTemplate;
        private ITemplate _pageDataTemplate;
        private ITemplate _footerTemplate;

        private LinkItemCollection _linkItems;
        /// <summary>
        /// Set only by CreateChildControls to the number of links found; stays 0 when no links were
        /// found or children haven't been built yet.
        /// </summary>
        private int _count;

        public int Count
        {
            get { return _count; }
        }

        public string PropertyName
        {
            get
            {
                // Kept in ViewState so the name survives postbacks.
                return ViewState["PropertyName"] as string;
            }
            set
            {
                ViewState["PropertyName"] = value;
            }
        }

        public LinkItemCollection LinkItems
        {
            set { _linkItems = value; }
            get { return _linkItems; }
        }

        public PageData CurrentPage
        {
            get
            {
                // Null when the handler isn't a PageBase, and then only LinkItems can supply
                // links.
                PageBase myPageBase = HttpContext.Current.Handler as PageBase;
                if (myPageBase != null)
                    return myPageBase.CurrentPage;
                return null;
            }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate HeaderTemplate
        {
            set { this._headerTemplate = value; }
            get { return this._headerTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate ItemTemplate
        {
            set { this._itemTemplate = value; }
            get { return this._itemTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate ExternalItemTemplate
        {
            set { this._externalItemTemplate = value; }
            get { return this._externalItemTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate FileItemTemplate
        {
            set { this._fileItemTemplate = value; }
            get { return this._fileItemTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate EmailItemTemplate
        {
            set { this._emailItemTemplate = value; }
            get { return this._emailItemTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate PageDataTemplate
        {
            set { this._pageDataTemplate = value; }
            get { return this._pageDataTemplate; }
        }

        [TemplateContainer(typeof(LinkTemplateContainer))]
        public ITemplate FooterTemplate
        {
            set { this._footerTemplate = value; }
            get { return this._footerTemplate; }
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            // The as cast gives null when the named property isn't a link collection, which sends
            // the code to the LinkItems fallback.
            PropertyLinkCollection linkProperty = CurrentPage == null ? null : CurrentPage.Property[PropertyName] as PropertyLinkCollection;
            LinkItemCollection items = null;
            LinkTemplateContainer container;
            int i;

            // The page property wins only when it holds at least one link, so an empty property
            // still lets LinkItems show.
            if (linkProperty != null && linkProperty.Links.Count > 0)
                items = linkProperty.Links;
            else
                if (LinkItems != null && LinkItems.Count > 0)
                    items = LinkItems;

            // With no links, neither header nor footer is rendered and Controls stays empty after
            // the Clear above.
            if (items == null)
                return;
            _count = items.Count;

            if (HeaderTemplate != null)
            {
                // Header and footer containers carry a null link item.
                container = new LinkTemplateContainer(null);
                HeaderTemplate.InstantiateIn(container);
                this.Controls.Add(container);
            }

            for (i = 0; i < items.Count; i++)
            {
                //The order is important
                container = new LinkTemplateContainer(items[i]);

                // The first matching test wins, and a test runs only when its template is set. So
                // an http URL that the path provider reports as a file uses FileItemTemplate.
                // Without a FileItemTemplate, that same URL would fall to ExternalItemTemplate. A
                // link that matches no set template, with no ItemTemplate either, adds no control.
                if (FileItemTemplate != null && this.IsFile(items[i].Href))
                {
                    FileItemTemplate.InstantiateIn(container);
                    this.Controls.Add(container);
                }

                else if (ExternalItemTemplate != null && this.IsExternalLink(items[i].Href))
                {
                    ExternalItemTemplate.InstantiateIn(container);
                    this.Controls.Add(container);
                }

                else if (EmailItemTemplate != null && this.IsEmailAdress(items[i].Href))
                {
                    EmailItemTemplate.InstantiateIn(container);
                    this.Controls.Add(container);
                }

                else if (PageDataTemplate != null && this.IsPageData(items[i].Href))
                {
                    PageDataTemplate.InstantiateIn(container);
                    this.Controls.Add(container);
                }

                else if (ItemTemplate != null)
                {
                    ItemTemplate.InstantiateIn(container);
                    this.Controls.Add(container);
                }
            }

            if (FooterTemplate != null)
            {
                container = new LinkTemplateContainer(null);
                FooterTemplate.InstantiateIn(container);
                this.Controls.Add(container);
            }
        }

        /// <summary>
        /// Skipping the begin and end tags also drops any attributes WebControl would write on
        /// them, such as CssClass or Style.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //Don't render begin tag
            return;
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //Don't render end tag
            return;
        }

        /// <summary>
        /// Checks a URL is a file or not.
        /// </summary>
        private bool IsFile(string url)
        {
            // Any exception from the provider, for example on a path it can't parse, counts as not
            // a file.
            try
            {
                //For EPiServer Content files
                return System.Web.Hosting.HostingEnvironment.VirtualPathProvider.FileExists(url);
            }
            catch
            { }
            return false;
        }

        private bool IsExternalLink(string url)
        {
            // True for any URL containing "://", such as https or ftp links. A "mailto:" link has
            // no "://" and so goes on to the email check.
            return (url.ToLower().IndexOf("://") > -1);
        }

        private bool IsEmailAdress(string url)
        {
            Regex rx = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            return rx.IsMatch(url);
        }

        private bool IsPageData(string url)
        {
            string strUrl;
            
            // A URL the permanent-link store can't map is never treated as a page.
            if (!PermanentLinkMapStore.TryToMapped(url, out strUrl))
                return false;
            
            PageReference pr = PageReference.ParseUrl(strUrl);
            // A page link is one whose mapped URL parses to a non-empty page reference.
            return !PageReference.IsNullOrEmpty(pr);
        }
        
        protected override void OnDataBinding(EventArgs e)
        {
            // Children are built before the base raises DataBinding, so the template containers
            // exist when their binding expressions are evaluated.
            base.EnsureChildControls();
            base.OnDataBinding(e);
        }
    }
}
