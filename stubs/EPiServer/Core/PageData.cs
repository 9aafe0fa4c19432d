// Stand-in for the CMS's page model: a page (one language version), page references and their collections.
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace EPiServer.Core
{
    public enum PageShortcutType { Normal, Shortcut, External, Inactive, FetchData }

    /// <summary>One language version of a page; every value, built-in ones too, is a property.</summary>
    public class PageData
    {
        private readonly PropertyDataCollection _property = new PropertyDataCollection();

        public PageData() { }

        public PageData(PageReference pageLink)
        {
            _property["PageLink"] = new PropertyPageReference(pageLink);
        }

        public PropertyDataCollection Property { get { return _property; } }

        public object this[string name]
        {
            get { PropertyData p = _property[name]; return p == null ? null : p.Value; }
            set { _property[name].Value = value; }
        }

        public object GetValue(string name) { return this[name]; }

        public PageReference PageLink { get { return this["PageLink"] as PageReference; } }
        public PageReference ParentLink { get { return this["PageParentLink"] as PageReference; } }
        public string PageName { get { return this["PageName"] as string; } }
        public string LinkURL { get { return this["PageLinkURL"] as string; } }
        public string LanguageID { get { return this["PageLanguageBranch"] as string; } }
        public string ChangedBy { get { return this["PageChangedBy"] as string; } }
        public int PageTypeID { get { return this["PageTypeID"] is int ? (int)this["PageTypeID"] : 0; } }
        public Guid PageGuid { get { return this["PageGUID"] is Guid ? (Guid)this["PageGUID"] : Guid.Empty; } }
        public DateTime Created { get { return this["PageCreated"] is DateTime ? (DateTime)this["PageCreated"] : DateTime.MinValue; } }
        public DateTime Changed { get { return this["PageChanged"] is DateTime ? (DateTime)this["PageChanged"] : DateTime.MinValue; } }
        public DateTime StartPublish { get { return this["PageStartPublish"] is DateTime ? (DateTime)this["PageStartPublish"] : DateTime.MinValue; } }
        public PageShortcutType LinkType
        {
            get { return this["PageShortcutType"] is int ? (PageShortcutType)(int)this["PageShortcutType"] : PageShortcutType.Normal; }
        }

        public PageData CreateWritableClone()
        {
            PageData clone = new PageData();
            foreach (PropertyData p in _property)
                clone._property[p.Name] = p.Copy();
            return clone;
        }
    }

    [Serializable]
    public class PageReference
    {
        public static readonly PageReference EmptyReference = new PageReference(0);

        public PageReference(int id) { ID = id; }

        public int ID { get; private set; }

        /// <summary>The start page named by the site's configuration.</summary>
        public static PageReference StartPage
        {
            get { return new PageReference(EPiServer.Configuration.Settings.Instance.PageStartId); }
        }

        public static bool IsNullOrEmpty(PageReference pageLink)
        {
            return pageLink == null || pageLink.ID == 0;
        }

        /// <summary>
        /// This stub keeps no work id, so this gives the same answer as Equals. In the CMS it still
        /// compares the remote site and skips only the work id.
        /// </summary>
        public bool CompareToIgnoreWorkID(PageReference other)
        {
            return other != null && other.ID == ID;
        }

        /// <summary>Reads the page id from the id query value of a page address.</summary>
        public static PageReference ParseUrl(string url)
        {
            Match m = Regex.Match(url ?? string.Empty, @"[?&]id=(\d+)", RegexOptions.IgnoreCase);
            return m.Success ? new PageReference(int.Parse(m.Groups[1].Value)) : EmptyReference;
        }

        public static PageReference Parse(string s)
        {
            int id;
            return int.TryParse(s, out id) ? new PageReference(id) : EmptyReference;
        }

        /// <summary>
        /// Only the page id is compared here. The CMS's PageReference also holds a work id for the
        /// page version and a remote site, and its Equals compares those as well. So two references
        /// to different versions of one page are equal here but not there.
        /// </summary>
        public override bool Equals(object obj)
        {
            PageReference other = obj as PageReference;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode() { return ID; }

        public override string ToString() { return ID.ToString(); }
    }

    public class PageReferenceCollection : Collection<PageReference> { }

    public class PageDataCollection : Collection<PageData>
    {
        public PageDataCollection() { }

        public void Add(PageDataCollection pages)
        {
            foreach (PageData page in pages)
                Add(page);
        }
    }
}
