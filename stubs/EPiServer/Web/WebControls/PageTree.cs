// Stand-in for the CMS's page tree control: a tree of pages below PageLink, with templates for the
// levels, the selected page and the branches that lead to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using EPiServer.Core;

namespace EPiServer.Web.WebControls
{
    public class PageHierarchyData
    {
        public PageHierarchyData(PageData page, PageLoader loader)
        {
            Page = page;
            Indent = loader.IndentOf(page);
            HasChildren = DataFactory.Instance.GetChildren(page.PageLink).Count > 0;
        }

        public PageData Page { get; private set; }
        public int Indent { get; private set; }
        public bool HasChildren { get; private set; }
    }

    /// <summary>The pages below one page of the tree.</summary>
    public class PageHierarchicalEnumerable : IEnumerable<PageHierarchyData>
    {
        private readonly PageLoader _loader;
        private readonly PageData _parent;

        public PageHierarchicalEnumerable(PageLoader loader, PageData parent)
        {
            _loader = loader;
            _parent = parent;
            Pages = parent == null ? new PageDataCollection() : DataFactory.Instance.GetChildren(parent.PageLink);
        }

        public PageDataCollection Pages { get; private set; }

        public PageHierarchyData GetParent() { return new PageHierarchyData(_parent, _loader); }

        public IEnumerator<PageHierarchyData> GetEnumerator()
        {
            foreach (PageData page in Pages)
                yield return new PageHierarchyData(page, _loader);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PageLoader
    {
        private readonly PageTree _tree;

        public PageLoader(PageTree tree) { _tree = tree; }

        /// <summary>The children of the page whose id is the path; an empty path names the tree's root.</summary>
        public PageHierarchicalEnumerable HierarchicalSelect(string path)
        {
            PageReference pageLink = path == string.Empty ? _tree.RootLink : PageReference.Parse(path);
            return new PageHierarchicalEnumerable(this, PageReference.IsNullOrEmpty(pageLink) ? null : DataFactory.Instance.GetPage(pageLink));
        }

        /// <summary>How many levels below the root a page stands.</summary>
        public int IndentOf(PageData page)
        {
            int indent = 0;
            for (PageData p = page; p != null && !p.PageLink.CompareToIgnoreWorkID(_tree.RootLink) && !PageReference.IsNullOrEmpty(p.ParentLink); p = DataFactory.Instance.GetPage(p.ParentLink))
                indent++;
            return indent;
        }
    }

    public class PageTree : PageListData
    {
        public PageTree() { NumberOfLevels = -1; }

        /// <summary>The root of the tree: the page set as PageLink.</summary>
        public PageReference RootLink { get { return PageLink; } }
        /// <summary>
        /// NumberOfLevels is stored but nothing in this stub reads it, so it limits no depth,
        /// unlike the CMS's PageTree, which shows only that many levels.
        /// </summary>
        public int NumberOfLevels { get; set; }

        public PageLoader PageLoader { get { return new PageLoader(this); } }
        public DataFactory PageSource { get { return DataFactory.Instance; } }

        public PageData GetPage(PageReference pageLink) { return DataFactory.Instance.GetPage(pageLink); }

        #region Templates
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate HeaderTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FooterTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate IndentTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate UnindentTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemHeaderTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemFooterTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate TopTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate SelectedTopTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ExpandedTopTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate SelectedExpandedTopTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate SelectedItemTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ExpandedItemTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate SelectedExpandedItemTemplate { get; set; }
        #endregion

        /// <summary>A page is expanded when it is the current page or one of its ancestors.</summary>
        protected bool IsExpanded(PageReference pageLink)
        {
            for (PageData p = CurrentPage; p != null; p = PageReference.IsNullOrEmpty(p.ParentLink) ? null : GetPage(p.ParentLink))
                if (p.PageLink.CompareToIgnoreWorkID(pageLink))
                    return true;
            return false;
        }

        protected void CreateTemplateControl(PageData page, ITemplate template, int level, bool hasChildren)
        {
            if (template == null) return;
            PageTemplateContainer container = new PageTemplateContainer(page, level, hasChildren);
            template.InstantiateIn(container);
            Controls.Add(container);
        }

        /// <summary>Each kind of item falls back on the plainer templates when its own is not set.</summary>
        protected virtual void InstantiateTopTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { TopTemplate, ItemTemplate }); }
        protected virtual void InstantiateSelectedTopTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { SelectedTopTemplate, TopTemplate, SelectedItemTemplate, ItemTemplate }); }
        protected virtual void InstantiateExpandedTopTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { ExpandedTopTemplate, TopTemplate, ExpandedItemTemplate, ItemTemplate }); }
        protected virtual void InstantiateSelectedExpandedTopTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { SelectedExpandedTopTemplate, SelectedTopTemplate, ExpandedTopTemplate, TopTemplate, SelectedItemTemplate, ItemTemplate }); }
        protected virtual void InstantiateItemTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { ItemTemplate }); }
        protected virtual void InstantiateSelectedItemTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { SelectedItemTemplate, ItemTemplate }); }
        protected virtual void InstantiateExpandedItemTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { ExpandedItemTemplate, ItemTemplate }); }
        protected virtual void InstantiateSelectedExpandedItemTemplate(PageTemplateContainer c) { c.InstantiateWithFallback(new[] { SelectedExpandedItemTemplate, SelectedItemTemplate, ExpandedItemTemplate, ItemTemplate }); }
    }
}
