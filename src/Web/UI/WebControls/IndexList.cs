/*
 * Data-bound control that builds an alphabetical index of pages. During data binding it copies
 * each page into a list and adds one extra entry for each comma-separated synonym in the page's
 * Synonym property. It then sorts the combined list alphabetically and instantiates templates for
 * each entry. The prefix and last-in-group templates mark where the lowercased first letter of the
 * page name changes, so the markup can draw letter headings and group endings, and external links
 * can use their own item template. Header and footer are bound with no page, and the control
 * writes no outer tag of its own.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Filters;
using EPiServer.Municipality.Configuration;
using EPiServer.SpecializedProperties;
using EPiServer.Web.WebControls;
using PageData=EPiServer.Core.PageData;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    public class IndexList : CompositeDataBoundControl
    {
        #region TemplateControls

        /// <summary>
        /// Each template is optional, and a null template adds nothing for its slot. All of them
        /// bind against a PageTemplateContainer.
        /// </summary>
        private ITemplate _itemTemplate;
        private ITemplate _externalLinkItemTemplate;
        private ITemplate _lastInGroupItemTemplate;
        private ITemplate _prefixTemplate;
        private ITemplate _headerTemplate;
        private ITemplate _footerTemplate;

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set { _itemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ExternalLinkItemTemplate
        {
            get { return _externalLinkItemTemplate; }
            set { _externalLinkItemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate LastInGroupItemTemplate
        {
            get { return _lastInGroupItemTemplate; }
            set { _lastInGroupItemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate PrefixTemplate
        {
            get { return _prefixTemplate; }
            set { _prefixTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate HeaderTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FooterTemplate
        {
            get { return _footerTemplate; }
            set { _footerTemplate = value; }
        }
        #endregion

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            // Controls are built only during a real data-binding pass. Otherwise the control
            // returns 0 and stays empty.
            if (dataBinding)
            {
                IEnumerator pages = dataSource.GetEnumerator();
                PageDataCollection list = new PageDataCollection();

                while (pages.MoveNext())
                {
                    #region is SynonymPage?
                    // The item is wrapped here only so it can be read as CurrentPage. The
                    // containers that render are created later, after sorting.
                    PageTemplateContainer page = new PageTemplateContainer(pages.Current as PageData);
                    list.Add(page.CurrentPage);

                    if (page.CurrentPage["Synonym"] != null)
                    {
                        // For example, a Synonym value "Library, Books," gives the entries
                        // "Library" and "Books", and the empty last piece is skipped. Only one
                        // leading space is removed, and trailing spaces are kept.
                        string[] synonyms = ((string) page.CurrentPage["Synonym"]).Split(',');

                        foreach (string synonym in synonyms)
                        {
                            string name = synonym;
                            if (name.Trim().Length == 0)
                                continue;
                            if (name[0] == ' ')
                                name = name.Remove(0, 1);

                            // A synonym entry is a page with an empty reference. It carries only
                            // the synonym as PageName, plus the original page's link URL and link
                            // type, so it sorts under its own letter but links where the original
                            // does.
                            PageData p = new PageData(PageReference.EmptyReference);
                            p.Property["PageName"] = new PropertyString(name);
                            p.Property["PageLinkURL"] = new PropertyString(page.CurrentPage.LinkURL);
                            p.Property["PageShortcutType"] = new PropertyNumber((int)page.CurrentPage.LinkType);
                            p.Property["PagePendingPublish"] = new PropertyBoolean(false);
                            list.Add(p);
                        }
                    }
                    #endregion

                }

                #region sorting
                // An empty list returns before the header and footer are added, so nothing
                // renders.
                if (list.Count == 0)
                    return 0;

                // Sorting runs after the synonyms are added, so they interleave with the real
                // pages by name.
                FilterSort sort = new FilterSort(FilterSortOrder.Alphabetical);
                sort.Sort(list);

                #endregion

                #region Add
                if (_headerTemplate != null)
                {
                    // Header and footer containers are given no page, so their templates have no
                    // current page to bind to.
                    Control header = new PageTemplateContainer(null);
                    _headerTemplate.InstantiateIn(header);
                    header.DataBind();
                    Controls.Add(header);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    // The prefix, item and last-in-group templates are all instantiated into this
                    // one container, so they form the content of a single entry. Each DataBind
                    // call also rebinds what was added before it.
                    Control page = new PageTemplateContainer(list[i]);
                    if (_prefixTemplate != null)
                    {
                        // First letters are compared in lower case. For example, the sorted names
                        // Bath, bus, Cafe give a prefix before Bath and before Cafe, and a
                        // last-in-group after bus and after Cafe.
                        if (i == 0 || list[i].PageName.Substring(0, 1).ToLower() != list[i - 1].PageName.Substring(0, 1).ToLower())
                        {
                            _prefixTemplate.InstantiateIn(page);
                            page.DataBind();
                            Controls.Add(page);
                        }
                    }
                    // An external link uses ExternalLinkItemTemplate when one is set. Otherwise it
                    // falls back to ItemTemplate like any other entry.
                    if (_externalLinkItemTemplate != null && list[i].LinkType == PageShortcutType.External)
                    {
                        _externalLinkItemTemplate.InstantiateIn(page);
                        page.DataBind();
                        Controls.Add(page);
                    }
                    else if (_itemTemplate != null)
                    {
                        _itemTemplate.InstantiateIn(page);
                        page.DataBind();
                        Controls.Add(page);
                    }
                    if (_lastInGroupItemTemplate != null)
                    {
                        if (i + 1 == list.Count || list[i].PageName.Substring(0, 1).ToLower() != list[i + 1].PageName.Substring(0, 1).ToLower())
                        {
                            _lastInGroupItemTemplate.InstantiateIn(page);
                            page.DataBind();
                            Controls.Add(page);
                        }
                    }
                }
                if (_footerTemplate != null)
                {
                    Control footer = new PageTemplateContainer(null);
                    _footerTemplate.InstantiateIn(footer);
                    footer.DataBind();
                    Controls.Add(footer);
                }
                #endregion

                // The count includes the synonym entries as well as the bound pages.
                return list.Count;
            }
            return 0;
        }

        /// <summary>
        /// These empty overrides drop the outer span that WebControl would otherwise write, so only
        /// the template markup appears.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
    }
}
