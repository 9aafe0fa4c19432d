// Stand-in for small CMS parts the site names: text indexing, editor options and settings attributes.
// The namespaces at the end hold nothing the site calls; the site's files import them.
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace EPiServer.Core.Html
{
    public static class TextIndexer
    {
        /// <summary>The text of the markup without tags, white space folded, cut to maxLength.</summary>
        public static string StripHtml(string html, int maxLength)
        {
            if (html == null) return null;
            string text = HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
            text = Regex.Replace(text, @"\s+", " ").Trim();
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }
}

namespace EPiServer.Editor
{
    [Flags]
    public enum EditorToolOption { None = 0, Bold = 1, Italic = 2, Link = 4, Image = 8, All = 15 }
}

namespace EPiServer.Editor.TinyMCE
{
    /// <summary>The settings type of the rich text editor; the stand-in has no editor of its own.</summary>
    public class TinyMCESettings { }
}

namespace EPiServer.Core.PropertySettings
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PropertySettingsAttribute : Attribute
    {
        public PropertySettingsAttribute(Type settingsType, bool useGlobalSettings)
        {
            SettingsType = settingsType;
            UseGlobalSettings = useGlobalSettings;
        }

        public Type SettingsType { get; private set; }
        public bool UseGlobalSettings { get; private set; }
    }
}

namespace EPiServer.Globalization { public static class NamespaceMarker { } }
namespace EPiServer.Web.Hosting { public static class NamespaceMarker { } }
namespace EPiServer.Util { public static class NamespaceMarker { } }
namespace EPiServer.Web.PageExtensions { public static class NamespaceMarker { } }
