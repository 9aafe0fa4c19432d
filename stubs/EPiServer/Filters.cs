// Stand-in for the CMS's page list filters: sorting a page collection in place.
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;

namespace EPiServer.Filters
{
    public enum CompareCondition { Equal, NotEqual, GreaterThan, LessThan, Contained, StartsWith, EndsWith }

    public enum FilterSortOrder { None, Alphabetical, CreatedAscending, CreatedDescending, ChangedDescending, PublishedAscending, PublishedDescending }

    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(PageDataCollection pages) { Pages = pages; }

        public PageDataCollection Pages { get; private set; }
    }

    public class FilterSort
    {
        private readonly FilterSortOrder _order;

        public FilterSort(FilterSortOrder order) { _order = order; }

        public void Filter(object sender, FilterEventArgs e) { Sort(e.Pages); }

        public void Sort(PageDataCollection pages)
        {
            IEnumerable<PageData> sorted = pages.ToList();
            switch (_order)
            {
                case FilterSortOrder.Alphabetical: sorted = sorted.OrderBy(p => p.PageName, StringComparer.CurrentCultureIgnoreCase); break;
                case FilterSortOrder.CreatedAscending: sorted = sorted.OrderBy(p => p.Created); break;
                case FilterSortOrder.CreatedDescending: sorted = sorted.OrderByDescending(p => p.Created); break;
                case FilterSortOrder.ChangedDescending: sorted = sorted.OrderByDescending(p => p.Changed); break;
                case FilterSortOrder.PublishedAscending: sorted = sorted.OrderBy(p => p.StartPublish); break;
                case FilterSortOrder.PublishedDescending: sorted = sorted.OrderByDescending(p => p.StartPublish); break;
            }
            List<PageData> list = sorted.ToList();
            pages.Clear();
            foreach (PageData page in list)
                pages.Add(page);
        }
    }
}
