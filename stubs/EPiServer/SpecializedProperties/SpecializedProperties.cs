// Stand-in for the CMS's link collection and XHTML property types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using EPiServer.Core;

namespace EPiServer.SpecializedProperties
{
    public class LinkItem
    {
        public string Href { get; set; }
        public string Text { get; set; }
        public string Target { get; set; }
        public string Title { get; set; }
    }

    public class LinkItemCollection : Collection<LinkItem> { }

    /// <summary>A list of links, stored as &lt;a&gt; elements.</summary>
    [Serializable]
    public class PropertyLinkCollection : PropertyData
    {
        public override PropertyDataType Type { get { return PropertyDataType.LinkCollection; } }

        public LinkItemCollection Links
        {
            get { return Value as LinkItemCollection ?? new LinkItemCollection(); }
        }

        public override void ParseToSelf(string value)
        {
            LinkItemCollection links = new LinkItemCollection();
            foreach (XElement a in XElement.Parse("<links>" + value + "</links>").Elements("a"))
                links.Add(new LinkItem { Href = (string)a.Attribute("href"), Target = (string)a.Attribute("target"), Title = (string)a.Attribute("title"), Text = a.Value });
            Value = links.Count == 0 ? null : links;
        }

        public override string ToRawString()
        {
            return string.Concat(Links.Select(l => new XElement("a", new XAttribute("href", l.Href ?? string.Empty), l.Text).ToString()));
        }
    }

    /// <summary>A part of an XHTML value: static markup, or a dynamic part that makes its own control.</summary>
    public interface IStringFragment
    {
        string InternalFormat { get; }
        Control GetControl(PageBase hostPage);
    }

    public class StaticFragment : IStringFragment
    {
        public StaticFragment(string markup) { InternalFormat = markup; }

        public string InternalFormat { get; private set; }

        public Control GetControl(PageBase hostPage) { return new Literal { Text = InternalFormat }; }
    }

    /// <summary>XHTML markup; the stand-in has no dynamic content, so the value is one static fragment.</summary>
    [Serializable]
    public class PropertyXhtmlString : PropertyLongString
    {
        public IList<IStringFragment> StringFragments
        {
            get { return IsNull ? new List<IStringFragment>() : new List<IStringFragment> { new StaticFragment((string)Value) }; }
        }
    }
}
