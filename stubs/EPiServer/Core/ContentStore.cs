// Stand-in for the CMS's database: the sample content in ~/App_Data/Content.xml (page types, pages with
// their language versions, languages, users, scheduled jobs, forms), read once and written back on save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.SpecializedProperties;

namespace EPiServer.Core
{
    public static class ContentStore
    {
        private static XDocument _document;
        public static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, Type> PropertyTypes = new Dictionary<string, Type>();

        public static string FilePath { get { return HostingEnvironment.MapPath("~/App_Data/Content.xml"); } }

        public static XElement Root
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_document == null) _document = XDocument.Load(FilePath);
                    return _document.Root;
                }
            }
        }

        public static IEnumerable<XElement> Section(string section, string element)
        {
            XElement s = Root.Element(section);
            return s == null ? Enumerable.Empty<XElement>() : s.Elements(element);
        }

        public static void Flush()
        {
            lock (SyncRoot) _document.Save(FilePath);
        }

        public static XElement FindPage(int id)
        {
            return Section("pages", "page").FirstOrDefault(p => (int)p.Attribute("id") == id);
        }

        /// <summary>Builds the page data of one language version of a stored page.</summary>
        public static PageData CreatePageData(XElement page, XElement version)
        {
            int id = (int)page.Attribute("id");
            string language = (string)version.Attribute("id");
            PageType pageType = PageType.Load((int)page.Attribute("type"));
            PageData data = new PageData();
            PropertyDataCollection p = data.Property;
            p["PageLink"] = new PropertyPageReference(new PageReference(id));
            p["PageParentLink"] = new PropertyPageReference(new PageReference((int?)page.Attribute("parent") ?? 0));
            p["PageTypeID"] = new PropertyNumber(pageType.ID);
            p["PageGUID"] = Parse(new PropertyGuid(), (string)page.Attribute("guid"));
            p["PageLanguageBranch"] = new PropertyString(language);
            p["PageName"] = new PropertyString((string)version.Attribute("name"));
            p["PageChangedBy"] = new PropertyString((string)version.Attribute("changedBy"));
            p["PageCreated"] = Parse(new PropertyDate(), (string)version.Attribute("created"));
            p["PageChanged"] = Parse(new PropertyDate(), (string)version.Attribute("changed"));
            p["PageSaved"] = Parse(new PropertyDate(), (string)version.Attribute("saved"));
            p["PageStartPublish"] = Parse(new PropertyDate(), (string)version.Attribute("published"));
            p["PageShortcutType"] = new PropertyNumber((int)Enum.Parse(typeof(PageShortcutType), (string)version.Attribute("linkType") ?? "Normal"));
            p["PagePendingPublish"] = new PropertyBoolean(false);
            string url = (string)version.Attribute("linkUrl");
            p["PageLinkURL"] = new PropertyString(url ?? UriSupport.AddLanguageSelection(
                VirtualPathUtility.ToAbsolute(pageType.FileName) + "?id=" + id, language));
            foreach (PropertyData property in p)
                property.IsReadOnly = true;
            foreach (XElement definition in pageType.Definitions)
            {
                string name = (string)definition.Attribute("name");
                PropertyData property = CreateProperty((string)definition.Attribute("type"));
                property.DisplayName = (string)definition.Attribute("caption");
                XElement value = version.Elements("property").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (value != null)
                {
                    if (property is PropertyLinkCollection || property is PropertyXhtmlString)
                        property.ParseToSelf(string.Concat(value.Nodes()));
                    else
                        property.ParseToSelf(value.Value);
                }
                p[name] = property;
            }
            return data;
        }

        private static PropertyData Parse(PropertyData property, string value)
        {
            property.ParseToSelf(value);
            return property;
        }

        /// <summary>Built-in type names, else the class name of a [PageDefinitionTypePlugIn] type of a loaded assembly.</summary>
        public static PropertyData CreateProperty(string typeName)
        {
            switch (typeName)
            {
                case "String": return new PropertyString();
                case "LongString": return new PropertyLongString();
                case "Number": return new PropertyNumber();
                case "Boolean": return new PropertyBoolean();
                case "Date": return new PropertyDate();
                case "PageReference": return new PropertyPageReference();
                case "LinkCollection": return new PropertyLinkCollection();
                case "XhtmlString": return new PropertyXhtmlString();
            }
            Type plugIn;
            lock (PropertyTypes)
            {
                if (!PropertyTypes.TryGetValue(typeName, out plugIn))
                {
                    plugIn = PlugInTypes.Find(typeof(PageDefinitionTypePlugInAttribute))
                        .FirstOrDefault(t => t.Name == typeName && typeof(PropertyData).IsAssignableFrom(t));
                    if (plugIn != null)
                        PropertyTypes[typeName] = plugIn;
                }
            }
            if (plugIn != null)
                return (PropertyData)Activator.CreateInstance(plugIn);
            throw new ArgumentException("Unknown property type " + typeName);
        }

        /// <summary>Writes a page version back, creating it when new, and stamps it as saved and changed now.</summary>
        public static void Save(PageData page)
        {
            lock (SyncRoot)
            {
                XElement stored = FindPage(page.PageLink.ID);
                XElement version = stored.Elements("language").FirstOrDefault(v => (string)v.Attribute("id") == page.LanguageID);
                if (version == null)
                {
                    version = new XElement("language", new XAttribute("id", page.LanguageID));
                    stored.Add(version);
                }
                string now = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
                version.SetAttributeValue("name", page.PageName);
                version.SetAttributeValue("changed", now);
                version.SetAttributeValue("saved", now);
                version.Elements("property").Remove();
                HashSet<string> defined = new HashSet<string>(PageType.Load(page.PageTypeID).Definitions.Select(d => (string)d.Attribute("name")));
                foreach (PropertyData property in page.Property)
                {
                    if (property.IsNull || !defined.Contains(property.Name)) continue;
                    XElement element = new XElement("property", new XAttribute("name", property.Name));
                    if (property is PropertyLinkCollection || property is PropertyXhtmlString)
                        element.Add(XElement.Parse("<v>" + property.ToRawString() + "</v>").Nodes());
                    else
                        element.Value = property.ToRawString();
                    version.Add(element);
                }
                Flush();
            }
        }
    }
}
