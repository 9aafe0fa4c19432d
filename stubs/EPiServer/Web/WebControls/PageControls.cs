// Stand-in for the CMS's page web controls: the template container, the property control and the page
// lists.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Filters;

namespace EPiServer.Web.WebControls
{
    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    /// <summary>Holds one page for a template; the page is Container.CurrentPage in the markup.</summary>
    public class PageTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        public PageTemplateContainer(PageData page) : this(page, 0, false) { }

        public PageTemplateContainer(PageData page, int indent, bool hasChildren)
        {
            CurrentPage = page;
            Indent = indent;
            HasChildren = hasChildren;
        }

        public PageData CurrentPage { get; private set; }
        public int Indent { get; private set; }
        public bool HasChildren { get; private set; }

        /// <summary>
        /// DataItemIndex and DisplayIndex are fixed at 0 for every item, though IDataItemContainer
        /// means them as the item's position in its list.
        /// </summary>
        public object DataItem { get { return CurrentPage; } }
        public int DataItemIndex { get { return 0; } }
        public int DisplayIndex { get { return 0; } }

        /// <summary>Instantiates the first template that is set.</summary>
        public void InstantiateWithFallback(ITemplate[] templates)
        {
            foreach (ITemplate template in templates)
            {
                if (template != null)
                {
                    template.InstantiateIn(this);
                    return;
                }
            }
        }

        /// <summary>The page of the nearest container around a control, else the current page of its web form.</summary>
        public static PageData FindPage(Control control)
        {
            for (Control c = control.NamingContainer; c != null; c = c.NamingContainer)
            {
                PageTemplateContainer container = c as PageTemplateContainer;
                if (container != null && container.CurrentPage != null)
                    return container.CurrentPage;
            }
            PageBase page = control.Page as PageBase;
            return page == null ? null : page.CurrentPage;
        }
    }

    /// <summary>Shows one property of the page through the property's own control.</summary>
    public class Property : WebControl
    {
        public Property() { DisplayMissingMessage = true; }

        public string PropertyName { get; set; }
        public bool DisplayMissingMessage { get; set; }

        public PropertyData InnerProperty
        {
            get
            {
                PageData page = PageTemplateContainer.FindPage(this);
                return page == null || string.IsNullOrEmpty(PropertyName) ? null : page.Property[PropertyName];
            }
        }

        public void EnsurePropertyControlsCreated() { EnsureChildControls(); }

        protected override void CreateChildControls()
        {
            PropertyData property = InnerProperty;
            if (property == null) return;
            IPropertyControl control = property.CreatePropertyControl();
            control.PropertyData = property;
            control.AttributeSourceControl = this;
            Controls.Add((Control)control);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            if (InnerProperty == null && DisplayMissingMessage)
                writer.Write("[Error: No property \"{0}\".]", PropertyName);
            RenderChildren(writer);
        }
    }

    /// <summary>A list of pages: those set as DataSource, else the children of PageLink or of the page named by PageLinkProperty.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class PageListData : Control
    {
        public PageListData() { MaxCount = -1; }

        public object DataSource { get; set; }
        public PageReference PageLink { get; set; }
        public string PageLinkProperty { get; set; }
        public int MaxCount { get; set; }

        public event FilterEventHandler Filter;

        public PageData CurrentPage { get { return ((PageBase)Page).CurrentPage; } }

        /// <summary>The pages, passed through the Filter handlers, then cut to MaxCount.</summary>
        public PageDataCollection GetPages()
        {
            PageDataCollection pages = DataSource as PageDataCollection;
            if (pages == null)
            {
                PageReference root = PageLink;
                if (!string.IsNullOrEmpty(PageLinkProperty))
                    root = CurrentPage[PageLinkProperty] as PageReference;
                pages = PageReference.IsNullOrEmpty(root) ? new PageDataCollection() : DataFactory.Instance.GetChildren(root);
            }
            if (Filter != null)
                Filter(this, new FilterEventArgs(pages));
            while (MaxCount >= 0 && pages.Count > MaxCount)
                pages.RemoveAt(pages.Count - 1);
            return pages;
        }

        /// <summary>The items are made before binding, so that the binding reaches their templates.</summary>
        protected override void OnDataBinding(EventArgs e)
        {
            EnsureChildControls();
            base.OnDataBinding(e);
        }
    }

    public class PageList : PageListData
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate HeaderTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FooterTemplate { get; set; }

        protected override void CreateChildControls()
        {
            PageDataCollection pages = GetPages();
            Add(HeaderTemplate, null);
            foreach (PageData page in pages)
                Add(ItemTemplate, page);
            Add(FooterTemplate, null);
        }

        private void Add(ITemplate template, PageData page)
        {
            if (template == null) return;
            PageTemplateContainer container = new PageTemplateContainer(page);
            template.InstantiateIn(container);
            Controls.Add(container);
            container.DataBind();
        }
    }

    /// <summary>The base of the site's own input controls.</summary>
    public class InputBase : WebControl, INamingContainer
    {
        protected void CopyWebAttributes(WebControl target)
        {
            target.ApplyStyle(ControlStyle);
        }
    }
}
