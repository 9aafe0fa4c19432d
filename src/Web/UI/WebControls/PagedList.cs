/*
 * Page list control that shows one page of results at a time from the pages its base class
 * supplies through GetPages. PagedSource wraps those pages in a PagedDataSource that is built
 * once, on first access. CurrentPageIndex reads the 1-based page query parameter and clamps it to
 * the pages that exist. CreateChildControls instantiates header, first-item, item and footer
 * templates for the current slice, or only the empty template when the slice has no items. A
 * PagingControl sharing the same PagedSource is appended when AllowPaging is on. PageSize,
 * AllowPaging and ResultType must be set before either object is first read.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Municipality.Extensions;
using EPiServer.Web.WebControls;

namespace EPiServer.Municipality.Web.UI.WebControls
{
    public class PagedList : PageListData
    {
        #region TemplateControls

        /// <summary>
        /// Every template is optional and binds against a PageTemplateContainer. The header, footer
        /// and empty templates get a container with no page.
        /// </summary>
        private ITemplate _headerTemplate;
        private ITemplate _itemTemplate;
        private ITemplate _firstItemTemplate;
        private ITemplate _emptyItemTemplate;
        private ITemplate _footerTemplate;

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate HeaderTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set { _itemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FirstItemTemplate
        {
            get { return _firstItemTemplate; }
            set { _firstItemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate EmptyItemTemplate
        {
            get { return _emptyItemTemplate; }
            set { _emptyItemTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FooterTemplate
        {
            get { return _footerTemplate; }
            set { _footerTemplate = value; }
        }
        #endregion

        #region properties

        private int _pageSize;
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        private bool _allowPaging;
        public bool AllowPaging
        {
            get { return _allowPaging; }
            set { _allowPaging = value; }
        }

        private string _resultType;
        public string ResultType
        {
            get { return _resultType; }
            set { _resultType = value; }
        }            
        PagedDataSource _pagedSource;
        public PagedDataSource PagedSource
        {
            get
            {
                // The source is built lazily and cached for the life of the control, so changes to
                // PageSize or AllowPaging after this point have no effect.
                if (_pagedSource == null)
                {
                    _pagedSource = new PagedDataSource
                                       {
                                           DataSource = GetPages(),
                                           AllowPaging = _allowPaging,
                                           PageSize = _pageSize
                                       };
                }
                return _pagedSource;
            }
        }

        int CurrentPageIndex
        {
            get
            {
                // Example with 3 pages: ?page=2 gives index 1 and ?page=7 gives 2. ?page=0 or a
                // non-number gives 0, because TryParse leaves 0 and subtracting 1 gives -1. With
                // no pages PageCount is 0, and Math.Max keeps the index at 0.
                if (HttpContext.Current.Request.QueryString["page"] != null)
                {
                    int page;
                    int.TryParse(HttpContext.Current.Request.QueryString["page"], out page);
                    page = page - 1;

                    if (page < 0)
                        page = 0;
                    if (page >= PagedSource.PageCount)
                        page = Math.Max(PagedSource.PageCount - 1, 0);

                    return page;
                }
                else
                    return 0;
            }
        }

        PagingControl _pagingControl;
        public PagingControl PagingControl
        {
            get
            {
                if (_pagingControl == null)
                    _pagingControl = new PagingControl(PagedSource) {ResultText = ResultType};
                return _pagingControl;
            }
        }
        #endregion

         protected override void CreateChildControls()
        {
            // The index has to be set before enumerating, because with paging on the
            // PagedDataSource enumerator yields only the items of the current page.
            PagedSource.CurrentPageIndex = CurrentPageIndex;

         
            IEnumerator pages = PagedSource.GetEnumerator();
            PageDataCollection list = new PageDataCollection();
            
            while (pages.MoveNext())
            {
                list.Add(pages.Current as PageData);
            }

            // This page-less container is shared by the empty and header templates, because only
            // one of the two is used in a pass.
            Control pageContainer = new PageTemplateContainer(null);

            // An empty slice shows only the empty template, with no header, footer or paging
            // control.
            if (list.Count == 0)
            {
                if (_emptyItemTemplate != null)
                {
                    _emptyItemTemplate.InstantiateIn(pageContainer);
                    Controls.Add(pageContainer);
                }
            }
            else
            {
                if (_headerTemplate != null)
                {
                    _headerTemplate.InstantiateIn(pageContainer);
                    Controls.Add(pageContainer);
                }

                for (int i = 0; i < list.Count; i++)
                {
                    pageContainer = new PageTemplateContainer(list[i]);

                    // FirstItemTemplate replaces ItemTemplate for the first item of every result
                    // page, not only the first one.
                    if (_firstItemTemplate != null && i == 0)
                    {
                        _firstItemTemplate.InstantiateIn(pageContainer);
                        Controls.Add(pageContainer);
                    }
                    else
                    {
                        if (_itemTemplate != null)
                        {
                            _itemTemplate.InstantiateIn(pageContainer);
                            Controls.Add(pageContainer);
                        }
                    }
                }
                if (_footerTemplate != null)
                {
                    pageContainer = new PageTemplateContainer(null);
                    _footerTemplate.InstantiateIn(pageContainer);
                    Controls.Add(pageContainer);
                }

                // The paging control is added after the footer, so it comes last in the control
                // tree.
                if (AllowPaging)
                    Controls.Add(PagingControl);
            }
        }
    }
}
