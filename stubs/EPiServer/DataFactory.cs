// Stand-in for the CMS's page repository: reads pages from the content store in the asked or current
// language, lists children and language versions, searches by property criteria and saves.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using EPiServer.Core;
using EPiServer.Filters;

namespace EPiServer
{
    public class DataFactory
    {
        private static readonly DataFactory _instance = new DataFactory();

        public static DataFactory Instance { get { return _instance; } }

        public PageData GetPage(PageReference pageLink)
        {
            return GetPage(pageLink, new LanguageSelector(LanguageManager.CurrentLanguage));
        }

        /// <summary>The version in the selector's language, else the page's first (master) version.</summary>
        public PageData GetPage(PageReference pageLink, LanguageSelector selector)
        {
            XElement page = ContentStore.FindPage(pageLink.ID);
            if (page == null)
                throw new PageNotFoundException(pageLink);
            XElement version = FindVersion(page, selector.LanguageBranch) ?? page.Elements("language").First();
            return ContentStore.CreatePageData(page, version);
        }

        public PageDataCollection GetChildren(PageReference pageLink)
        {
            return GetChildren(pageLink, new LanguageSelector(LanguageManager.CurrentLanguage));
        }

        /// <summary>The children that exist in the selector's language, in their stored order.</summary>
        public PageDataCollection GetChildren(PageReference pageLink, LanguageSelector selector)
        {
            PageDataCollection children = new PageDataCollection();
            foreach (XElement page in ContentStore.Section("pages", "page").Where(p => (int?)p.Attribute("parent") == pageLink.ID))
            {
                XElement version = FindVersion(page, selector.LanguageBranch);
                if (version != null)
                    children.Add(ContentStore.CreatePageData(page, version));
            }
            return children;
        }

        public PageDataCollection GetLanguageBranches(PageReference pageLink)
        {
            PageDataCollection versions = new PageDataCollection();
            XElement page = ContentStore.FindPage(pageLink.ID);
            if (page != null)
                foreach (XElement version in page.Elements("language"))
                    versions.Add(ContentStore.CreatePageData(page, version));
            return versions;
        }

        /// <summary>
        /// The pages below pageLink in the given language that meet every required criterion and, where
        /// there are optional ones, at least one of them; pages missing in that language are searched through.
        /// </summary>
        public PageDataCollection FindPagesWithCriteria(PageReference pageLink, PropertyCriteriaCollection criterias, string languageBranch, LanguageSelector selector)
        {
            PageDataCollection found = new PageDataCollection();
            foreach (XElement child in ContentStore.Section("pages", "page").Where(p => (int?)p.Attribute("parent") == pageLink.ID))
            {
                XElement version = FindVersion(child, languageBranch);
                if (version != null)
                {
                    PageData page = ContentStore.CreatePageData(child, version);
                    bool required = criterias.Where(c => c.Required).All(c => c.IsMatch(page));
                    bool optional = !criterias.Any(c => !c.Required) || criterias.Where(c => !c.Required).Any(c => c.IsMatch(page));
                    if (required && optional)
                        found.Add(page);
                }
                found.Add(FindPagesWithCriteria(new PageReference((int)child.Attribute("id")), criterias, languageBranch, selector));
            }
            return found;
        }

        public PageReference Save(PageData page, EPiServer.DataAccess.SaveAction action)
        {
            // The SaveAction argument is ignored, so every call is stored the same way, whereas in
            // EPiServer only Publish makes the saved version the published one and Save or CheckIn
            // leave it unpublished.
            ContentStore.Save(page);
            return page.PageLink;
        }

        private static XElement FindVersion(XElement page, string language)
        {
            return page.Elements("language").FirstOrDefault(v => string.Equals((string)v.Attribute("id"), language, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class PageNotFoundException : Exception
    {
        public PageNotFoundException(PageReference pageLink) : base("Page " + pageLink + " was not found") { }
    }

    public class PropertyCriteria
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public CompareCondition Condition { get; set; }
        public PropertyDataType Type { get; set; }
        public bool Required { get; set; }
        public bool IsNull { get; set; }

        /// <summary>IsNull matches an empty or missing property; otherwise the value is compared by its type.</summary>
        public bool IsMatch(PageData page)
        {
            PropertyData property = page.Property[Name];
            if (IsNull)
                return property == null || property.IsNull;
            if (property == null || property.IsNull)
                return false;
            int compared;
            switch (Type)
            {
                case PropertyDataType.Date:
                    compared = ((DateTime)property.Value).CompareTo(DateTime.Parse(Value, CultureInfo.CurrentCulture));
                    break;
                case PropertyDataType.Number:
                case PropertyDataType.PageType:
                    compared = Convert.ToInt32(property.Value).CompareTo(int.Parse(Value));
                    break;
                case PropertyDataType.PageReference:
                    compared = ((PageReference)property.Value).ID.CompareTo(PageReference.Parse(Value).ID);
                    break;
                default:
                    string text = property.ToRawString();
                    if (Condition == CompareCondition.Contained) return text.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
                    if (Condition == CompareCondition.StartsWith) return text.StartsWith(Value, StringComparison.OrdinalIgnoreCase);
                    if (Condition == CompareCondition.EndsWith) return text.EndsWith(Value, StringComparison.OrdinalIgnoreCase);
                    compared = string.Compare(text, Value, StringComparison.OrdinalIgnoreCase);
                    break;
            }
            switch (Condition)
            {
                case CompareCondition.GreaterThan: return compared > 0;
                case CompareCondition.LessThan: return compared < 0;
                case CompareCondition.NotEqual: return compared != 0;
                default: return compared == 0;
            }
        }
    }

    public class PropertyCriteriaCollection : Collection<PropertyCriteria> { }
}

namespace EPiServer.Core
{
    public class LanguageSelector
    {
        public LanguageSelector(string languageBranch) { LanguageBranch = languageBranch; }

        public string LanguageBranch { get; private set; }
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction { Save, CheckIn, Publish }
}
