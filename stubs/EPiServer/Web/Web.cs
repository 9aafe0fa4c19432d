// Stand-in for the CMS's site settings, URL helpers, permanent links and application class.
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using EPiServer.Core;
using EPiServer.Web;

namespace EPiServer.Configuration
{
    /// <summary>The site's settings, from the appSettings of web.config.</summary>
    public class Settings
    {
        private static readonly Settings _instance = new Settings();

        public static Settings Instance { get { return _instance; } }

        private static string Get(string key, string fallback)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>The configured siteUrl; where none is set, the address the current request came to.</summary>
        public Uri SiteUrl
        {
            get
            {
                string url = Get("siteUrl", null);
                if (url == null)
                {
                    HttpRequest request = HttpContext.Current.Request;
                    url = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/";
                }
                return new Uri(url);
            }
        }

        public string SiteDisplayName { get { return Get("siteDisplayName", string.Empty); } }
        public int PageStartId { get { return int.Parse(Get("pageStartId", "1")); } }
        public string UIUrl { get { return Get("uiUrl", "~/cms/ui/"); } }
        public int UIEditorWidth { get { return int.Parse(Get("uiEditorWidth", "500")); } }
        public string DefaultLanguage { get { return Get("defaultLanguage", "sv"); } }
        public bool FriendlyUrls { get { return bool.Parse(Get("friendlyUrls", "false")); } }
    }
}

namespace EPiServer
{
    public static class UriSupport
    {
        /// <summary>The absolute address of the CMS's own screens, ending with a slash.</summary>
        public static Uri UIUrl
        {
            get { return new Uri(EPiServer.Configuration.Settings.Instance.SiteUrl, VirtualPathUtility.ToAbsolute(EPiServer.Configuration.Settings.Instance.UIUrl)); }
        }

        public static string AddLanguageSelection(string url, string languageId)
        {
            return AddQueryString(url, "epslanguage", languageId);
        }

        /// <summary>Sets a query value, replacing one of the same name.</summary>
        public static string AddQueryString(string url, string name, string value)
        {
            string pair = name + "=" + HttpUtility.UrlEncode(value);
            Regex existing = new Regex("([?&])" + Regex.Escape(name) + "=[^&#]*");
            if (existing.IsMatch(url))
                return existing.Replace(url, "${1}" + pair, 1);
            return url + (url.Contains("?") ? "&" : "?") + pair;
        }

        public static string Combine(string first, string second)
        {
            return first.TrimEnd('/') + "/" + second.TrimStart('/');
        }
    }

    public class UrlBuilder
    {
        private readonly UriBuilder _uri;

        public UrlBuilder(string url) { _uri = new UriBuilder(url); }

        public override string ToString() { return _uri.Uri.ToString(); }
    }

    /// <summary>The site's application class, which Global.asax inherits.</summary>
    public class Global : HttpApplication
    {
        private static readonly UrlRewriteProvider _urlRewriteProvider = new UrlRewriteProvider();

        public static UrlRewriteProvider UrlRewriteProvider { get { return _urlRewriteProvider; } }
    }
}

namespace EPiServer.Web
{
    /// <summary>The stand-in serves pages under their template addresses only.</summary>
    public class UrlRewriteProvider
    {
        public static bool IsFurlEnabled { get { return EPiServer.Configuration.Settings.Instance.FriendlyUrls; } }

        /// <summary>The stand-in has no friendly form of an address, so the address is left as it is.</summary>
        public bool ConvertToExternal(UrlBuilder url, PageData page, Encoding encoding)
        {
            return false;
        }
    }

    /// <summary>Permanent links have the form /link/{page guid}.aspx.</summary>
    public static class PermanentLinkMapStore
    {
        public static bool TryToMapped(string url, out string mappedUrl)
        {
            mappedUrl = null;
            Match m = Regex.Match(url ?? string.Empty, @"/link/([0-9a-fA-F-]{36})\.aspx", RegexOptions.IgnoreCase);
            if (!m.Success) return false;
            PageReference pageLink = PermanentLinkUtility.FindPageReference(new Guid(m.Groups[1].Value));
            if (PageReference.IsNullOrEmpty(pageLink)) return false;
            mappedUrl = DataFactory.Instance.GetPage(pageLink).LinkURL;
            return true;
        }
    }

    public static class PermanentLinkUtility
    {
        public static PageReference FindPageReference(Guid pageGuid)
        {
            XElement page = ContentStore.Section("pages", "page").FirstOrDefault(p => (Guid?)p.Attribute("guid") == pageGuid);
            return page == null ? PageReference.EmptyReference : new PageReference((int)page.Attribute("id"));
        }
    }

    /// <summary>Sends a permanent link on to the page it names.</summary>
    public class PermanentLinkHandler : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string mapped;
            if (!PermanentLinkMapStore.TryToMapped(context.Request.Path, out mapped))
                throw new HttpException(404, "Not found");
            context.Response.Redirect(mapped);
        }
    }
}
