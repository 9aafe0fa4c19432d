// Stand-in for the CMS's definitions: page types, language branches and scheduled jobs, read from the
// content store.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using EPiServer.Core;

namespace EPiServer.DataAbstraction
{
    public class PageType
    {
        private XElement _element;

        public int ID { get { return (int)_element.Attribute("id"); } }
        public string Name { get { return (string)_element.Attribute("name"); } }
        public string LocalizedName { get { return LanguageManager.Instance.TranslateFallback("/pagetypes/" + Name + "/name", (string)_element.Attribute("localizedName") ?? Name); } }
        /// <summary>The template that shows pages of this type, as a virtual path.</summary>
        public string FileName { get { return (string)_element.Attribute("file"); } }
        public IEnumerable<XElement> Definitions { get { return _element.Elements("property"); } }

        public static PageType Load(int id)
        {
            return List().First(t => t.ID == id);
        }

        public static PageTypeCollection List()
        {
            PageTypeCollection types = new PageTypeCollection();
            foreach (XElement element in ContentStore.Section("pageTypes", "pageType"))
                types.Add(new PageType { _element = element });
            return types;
        }
    }

    public class PageTypeCollection : Collection<PageType> { }

    public class LanguageBranch
    {
        public string LanguageID { get; private set; }
        public string Name { get; private set; }
        public bool Enabled { get; private set; }

        public static LanguageBranch Load(string languageId)
        {
            return List().FirstOrDefault(l => string.Equals(l.LanguageID, languageId, StringComparison.OrdinalIgnoreCase));
        }

        public static LanguageBranchCollection ListEnabled()
        {
            LanguageBranchCollection enabled = new LanguageBranchCollection();
            foreach (LanguageBranch language in List().Where(l => l.Enabled))
                enabled.Add(language);
            return enabled;
        }

        private static IEnumerable<LanguageBranch> List()
        {
            return ContentStore.Section("languages", "language").Select(e => new LanguageBranch
            {
                LanguageID = (string)e.Attribute("id"),
                Name = (string)e.Attribute("name"),
                Enabled = (bool?)e.Attribute("enabled") ?? true
            });
        }
    }

    public class LanguageBranchCollection : Collection<LanguageBranch> { }

    public enum ScheduledIntervalType { None, Seconds, Minutes, Hours, Days, Weeks, Months, Years }

    public class ScheduledJob
    {
        public string MethodName { get; private set; }
        public string TypeName { get; private set; }
        public string AssemblyName { get; private set; }
        public ScheduledIntervalType IntervalType { get; private set; }
        public int IntervalLength { get; private set; }

        /// <summary>The registered job for a static method, or null when none is registered.</summary>
        public static ScheduledJob Load(string methodName, string typeName, string assemblyName)
        {
            return ContentStore.Section("scheduledJobs", "job")
                .Where(e => (string)e.Attribute("method") == methodName && (string)e.Attribute("type") == typeName && (string)e.Attribute("assembly") == assemblyName)
                .Select(e => new ScheduledJob
                {
                    MethodName = methodName,
                    TypeName = typeName,
                    AssemblyName = assemblyName,
                    IntervalType = (ScheduledIntervalType)Enum.Parse(typeof(ScheduledIntervalType), (string)e.Attribute("intervalType")),
                    IntervalLength = (int)e.Attribute("intervalLength")
                }).FirstOrDefault();
        }
    }
}
