// Stand-in for the CMS's forms engine: the postings of all forms, kept in ~/App_Data/Postings.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace EPiServer.XForms
{
    internal static class PostingStore
    {
        private static readonly object SyncRoot = new object();

        private static string FilePath { get { return HostingEnvironment.MapPath("~/App_Data/Postings.xml"); } }

        private static XDocument Load()
        {
            string path = FilePath;
            return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("postings"));
        }

        /// <summary>Stores one posting of the form: a new id, the form, page, user, date and the field values in order.</summary>
        public static void Add(XForm form, IEnumerable<KeyValuePair<string, string>> values)
        {
            lock (SyncRoot)
            {
                XDocument document = Load();
                int id = document.Root.Elements("posting").Select(p => (int)p.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
                XElement posting = new XElement("posting",
                    new XAttribute("id", id),
                    new XAttribute("postingId", Guid.NewGuid()),
                    new XAttribute("form", form.Id),
                    new XAttribute("page", form.PageGuid),
                    new XAttribute("user", form.PostingUser ?? string.Empty),
                    new XAttribute("posted", DateTime.Now));
                foreach (KeyValuePair<string, string> value in values)
                    posting.Add(new XElement("field", new XAttribute("name", value.Key), value.Value ?? string.Empty));
                document.Root.Add(posting);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                document.Save(FilePath);
            }
        }

        /// <summary>The stored postings made on the page, oldest first.</summary>
        public static List<XElement> Read(Guid pageGuid)
        {
            lock (SyncRoot)
            {
                return Load().Root.Elements("posting").Where(p => (Guid?)p.Attribute("page") == pageGuid).ToList();
            }
        }
    }
}
