// Stand-in for the CMS's forms engine: a form definition read from ~/App_Data/Forms.xml.
using System;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace EPiServer.XForms
{
    /// <summary>One form: its definition markup, the page it is shown on and who posts it.</summary>
    public class XForm
    {
        public Guid Id { get; private set; }
        public Guid PageGuid { get; set; }
        public string PostingUser { get; set; }
        public bool IsSent { get; set; }

        /// <summary>The page to show after a successful post; Guid.Empty when the form names none.</summary>
        public Guid PageGuidAfterPost { get; private set; }

        /// <summary>The definition markup: the content of the form element.</summary>
        public string Document { get; private set; }

        public static XForm CreateInstance(Guid id)
        {
            XDocument document = XDocument.Load(HostingEnvironment.MapPath("~/App_Data/Forms.xml"), LoadOptions.PreserveWhitespace);
            XElement form = document.Root.Elements("form").FirstOrDefault(f => (Guid?)f.Attribute("id") == id);
            if (form == null)
                throw new ArgumentException("No form with id " + id + ".", "id");

            XForm result = new XForm();
            result.Id = id;
            result.PageGuidAfterPost = (Guid?)form.Attribute("pageAfterPost") ?? Guid.Empty;
            result.Document = string.Concat(form.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting))).Trim();
            return result;
        }
    }
}
